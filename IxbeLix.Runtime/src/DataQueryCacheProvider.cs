using IxbeLix.Runtime.Engine.Data.Caching;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Read and write data query results to/from the stored DataQueryCache for the executing application.
	/// </summary>
	public sealed class DataQueryCacheProvider
	{
		private DataQueryCacheProvider()
		{
		}

		internal IDataQueryCache GetDataQueryCache()
		{
			return _cache;
		}

		/// <summary>
		/// Shared by all users, because the provider holds no state of its own.
		/// </summary>
		private static IDataQueryCache _cache = DataQueryCacheFactory.GetCache();

		internal static DataQueryCacheProvider Instance = new DataQueryCacheProvider();

		/// <summary>
		/// Number of query results cached
		/// </summary>
		public int Count
		{
			get { return _cache.Count; }
		}

		/// <summary>
		/// Clear the entire cache
		/// </summary>
		public void Clear()
		{
			_cache.Clear();
		}


		/// <summary>
		/// Replaces the process-wide cache, so every caller sees the change.
		/// </summary>
		internal void SetDataQueryCache(IDataQueryCache cache)
		{
			_cache = cache;
		}
	}
}
