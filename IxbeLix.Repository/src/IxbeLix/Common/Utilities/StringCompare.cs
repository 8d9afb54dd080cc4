using System;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// String comparisons that do not depend on the current culture.
	/// </summary>
	public static class StringCompare
	{
		/// <summary>
		/// Compares two strings ordinally, optionally ignoring case. Two nulls are equal; a null
		/// and a non-null string are not.
		/// </summary>
		public static bool AreEqual(string a, string b, bool ignoreCase)
		{
			return string.Equals(a, b, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
		}
	}
}
