/*
 * Holds one static current query cache shared by all threads, initially
 * MemoryDataQueryCache.Instance. UseAlternativeCache swaps in another cache and returns an object
 * whose Dispose restores the cache that was current at the swap. Nested swaps must therefore be
 * disposed innermost first.
 */
namespace IxbeLix.Runtime.Engine.Data.Caching
{
	internal sealed class DataQueryCacheFactory : System.IDisposable
	{
		static DataQueryCacheFactory()
		{
			DataQueryCacheFactory.CurrentCache = MemoryDataQueryCache.Instance;
		}

		public static IDataQueryCache GetCache()
		{
			return DataQueryCacheFactory.CurrentCache;
		}

		public static System.IDisposable UseAlternativeCache(IDataQueryCache cache)
		{
			return new DataQueryCacheFactory(cache);
		}

		private DataQueryCacheFactory(IDataQueryCache cache)
		{
			this._original = DataQueryCacheFactory.CurrentCache;
			DataQueryCacheFactory.CurrentCache = cache;
		}

		public void Dispose()
		{
			DataQueryCacheFactory.CurrentCache = this._original;
		}

		public const string PollingIntervalDefault = "00:02:00";

		public const int CacheMemoryLimitMegabytesDefault = 0;

		public const int PhysicalMemoryLimitPercentageDefault = 0;

		private readonly IDataQueryCache _original;

		private static IDataQueryCache CurrentCache;
	}
}
