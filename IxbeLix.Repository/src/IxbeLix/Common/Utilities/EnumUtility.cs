using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Enum helpers.
	/// </summary>
	public static class EnumUtility
	{
		/// <summary>
		/// The values of the enum type, in the order of their numeric values, as an array of the
		/// enum type (castable to T[]).
		/// </summary>
		public static Array GetValues(Type enumType)
		{
			if (enumType == null)
				throw new ArgumentNullException("enumType");
			if (!enumType.IsEnum)
				throw new ArgumentException("Type '" + enumType.FullName + "' is not an enum.", "enumType");
			return Enum.GetValues(enumType);
		}
	}
}
