using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Type helpers.
	/// </summary>
	public static class TypeExtensions
	{
		/// <summary>
		/// True when the other type is this (base) type or derives from it, as <see cref="ReflectionUtils.IsOrIsSubclassOf"/>.
		/// </summary>
		public static bool IsOrIsSubclassOf(this Type baseType, Type type)
		{
			return ReflectionUtils.IsOrIsSubclassOf(baseType, type);
		}
	}
}
