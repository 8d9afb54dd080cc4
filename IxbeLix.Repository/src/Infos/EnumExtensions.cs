/*
 * Tests a value against several candidates with Equals and returns false when none are given.
 */
using System;

namespace IxbeLix.Repository.Infos
{
	public static class EnumExtensions
	{
		public static bool EqualsAnyOf<T>(this T enumValue, params T[] testValues)
		{
			foreach (T value in testValues)
			{
				if (enumValue.Equals(value))
				{
					return true;
				}
			}

			return false;
		}
	}

}
