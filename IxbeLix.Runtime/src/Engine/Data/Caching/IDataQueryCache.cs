/*
 * Declares a keyed cache that returns a stored value, or builds, stores and returns one with an
 * absolute expiration.
 */
using System;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
	internal interface IDataQueryCache
	{
		T GetOrAdd<T>(string key, Func<T> getValue, TimeSpan absoluteExpiration);
		T GetOrAdd<T>(string key, Func<T> getValue, TimeSpan absoluteExpiration, Func<T, bool> cachePredictate);
		string GetObjectId(object obj);
		int Count { get; }
		void Clear();
	}
}
