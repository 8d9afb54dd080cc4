/*
 * Single shared cache of query results over a MemoryCache that is built on first use from
 * RuntimeConfig limits. GetOrAdd checks the cache, then takes a per-key lock from NamedLockManager
 * and checks again. Concurrent callers for the same key therefore run getValue once, while callers
 * for other keys proceed in parallel. Clear swaps in a fresh lazy cache and disposes the old one.
 * GetObjectId gives each live object its own lasting id text.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.Caching;
using System.Runtime.CompilerServices;
using System.Threading;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class MemoryDataQueryCache : IDataQueryCache
    {
        public static IDataQueryCache Instance;
        /// <summary>
        /// Not readonly because Clear replaces it.
        /// </summary>
        private Lazy<MemoryCache> _cache;
        private readonly NamedLockManager _namedLockManager;
        /// <summary>
        /// Entries hold no strong reference to their key object and vanish once that object is
        /// collected.
        /// </summary>
        private readonly ConditionalWeakTable<object, DataObjectIdentifier> _objectIds;

        static MemoryDataQueryCache()
        {
            Instance = new MemoryDataQueryCache();
        }

        private MemoryDataQueryCache()
        {
            _objectIds = new ConditionalWeakTable<object, DataObjectIdentifier>();
            _cache = new Lazy<MemoryCache>(CreateMemoryCacheInstance);
            _namedLockManager = new NamedLockManager();
        }

        private MemoryCache CreateMemoryCacheInstance()
        {
            var configuration = new NameValueCollection
            {
                {"PollingInterval", RuntimeConfig.PollingInterval},
                {"CacheMemoryLimitMegabytes", RuntimeConfig.CacheMemoryLimitMegabytes.ToString()},
                {"PhysicalMemoryLimitPercentage", RuntimeConfig.PhysicalMemoryLimitPercentage.ToString()},
            };

            // Process and AppDomain ids make the name differ for each domain. For example, process
            // 4120 and domain 1 give IxbeLixDataQueryCache-4120:1.
            var uniqueName = string.Format("IxbeLixDataQueryCache-{0}:{1}", Process.GetCurrentProcess().Id, AppDomain.CurrentDomain.Id);
            return new MemoryCache(uniqueName, configuration);
        }

        public T GetOrAdd<T>(string key, Func<T> getValue, TimeSpan absoluteExpiration)
        {
            return this.GetOrAdd(key, getValue, absoluteExpiration, null);
        }

        public T GetOrAdd<T>(string key, Func<T> getValue, TimeSpan absoluteExpiration, Func<T, bool> cachePredictate)
        {
            var value = (T)_cache.Value.Get(key);
            if (value != null)
                return value;

            using (_namedLockManager.Acquire(key))
            {
                value = (T)_cache.Value.Get(key);
                if (value != null)
                    return value;

                value = getValue();

                // Null results and values the predicate rejects are returned but not stored, so
                // the next call computes them again.
                if (value == null || (cachePredictate != null && cachePredictate(value) == false))
                    return value;

                var cacheItemPolicy = new CacheItemPolicy
                {
                    AbsoluteExpiration = (absoluteExpiration == TimeSpan.MaxValue)
                        ? ObjectCache.InfiniteAbsoluteExpiration
                        : DateTimeOffset.Now.Add(absoluteExpiration),
                };

                _cache.Value.Add(key, value, cacheItemPolicy);
                return value;
            }
        }

        public string GetObjectId(object obj)
        {
            // The same object yields the same Guid text on every call while it lives.
            return _objectIds.GetOrCreateValue(obj).ToString();
        }

        public int Count
        {
            get
            {
                return (int)_cache.Value.GetCount();
            }
        }

        public void Clear()
        {
            var oldCache = _cache;
            // Callers after the exchange see an empty cache whose MemoryCache is created on its
            // first use.
            Interlocked.Exchange(ref _cache, new Lazy<MemoryCache>(CreateMemoryCacheInstance));
            oldCache.Value.Dispose();
        }
    }
}
