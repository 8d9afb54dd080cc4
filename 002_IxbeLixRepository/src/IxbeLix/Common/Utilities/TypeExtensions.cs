using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Type helpers.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// True when the type is the other type or derives from it.
		/// </summary>
		public static bool IsOrIsSubclassOf(this Type type, Type other)
		{
			return type == other || type.IsSubclassOf(other);
		}
	}
}
