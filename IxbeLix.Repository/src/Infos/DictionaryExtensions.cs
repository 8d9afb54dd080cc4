/*
 * Add helpers for Dictionary and HashSet that return true when the key already exists and nothing
 * was stored, and false after a successful add.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	public static class DictionaryExtensions
	{
		public static bool FailedToAdd<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key, TValue value)
		{
			if (dictionary.ContainsKey(key))
			{
				return true;
			}

			dictionary.Add(key, value);

			return false;
		}

		public static bool FailedToAdd<TKey>(this HashSet<TKey> hashSet, TKey key)
		{
			return !hashSet.Add(key);
		}
	}

}
