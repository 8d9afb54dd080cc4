using System.Collections.Generic;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Hash code helpers. The persistable hash codes depend only on the values given, never on
	/// the process or the runtime version, so they may be stored and compared later.
	/// </summary>
	public static class HashCodeUtility
	{
		private const int Seed = 17;
		private const int Multiplier = 31;

		/// <summary>
		/// A hash code of the text that stays the same across processes and runtime versions
		/// (unlike string.GetHashCode). A null string gives 0.
		/// </summary>
		public static int GetPersistableHashCode(string value)
		{
			if (value == null)
				return 0;

			unchecked
			{
				int hash = Seed;
				foreach (char c in value)
				{
					hash = hash * Multiplier + c;
				}
				return hash;
			}
		}

		/// <summary>
		/// Combines a hash code with further hash codes, in order.
		/// </summary>
		public static int CombinePersistableHashCode(int hash, params int[] hashCodes)
		{
			unchecked
			{
				int result = Seed * Multiplier + hash;
				foreach (int code in hashCodes)
				{
					result = result * Multiplier + code;
				}
				return result;
			}
		}

		/// <summary>
		/// Combines a hash code with the persistable hash code of the text.
		/// </summary>
		public static int CombinePersistableHashCode(int hash, string value)
		{
			return CombinePersistableHashCode(hash, GetPersistableHashCode(value));
		}

		/// <summary>
		/// A hash code built from every item, in order. A null array gives 0.
		/// </summary>
		public static int GetCompositeHashCode<T>(params T[] items)
		{
			if (items == null)
				return 0;

			var comparer = EqualityComparer<T>.Default;
			unchecked
			{
				int result = Seed;
				foreach (T item in items)
				{
					result = result * Multiplier + (item == null ? 0 : comparer.GetHashCode(item));
				}
				return result;
			}
		}
	}
}
