using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Common.Utilities
{
	/// <summary>
	/// Comparisons by a key taken from each item, without writing an IEqualityComparer.
	/// </summary>
	public static class AnonymousComparer
	{
		/// <summary>
		/// True if some item has the same key as the given item (keys compared with their default
		/// equality).
		/// </summary>
		public static bool Contains<T, TKey>(IEnumerable<T> items, T item, Func<T, TKey> keySelector)
		{
			TKey key = keySelector(item);
			var comparer = EqualityComparer<TKey>.Default;
			return items.Any(other => comparer.Equals(keySelector(other), key));
		}
	}
}
