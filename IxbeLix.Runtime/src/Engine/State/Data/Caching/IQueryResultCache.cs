/*
 * Declares a generic cache that returns or builds a value per key, with a timeout.
 */
using System;

namespace IxbeLix.Runtime.Engine.State.Data.Caching
{
	internal interface IQueryResultCache<T>
	{
		long Count { get; }
		T GetOrAdd(string key, Func<T> makeNew, int timeout);
	}
}
