/*
 * Decides whether a rule application reference may enter the cache and which cached references to
 * evict so the count of evictable entries stays within a depth limit. The limit comes from the
 * constructor or from configuration. AlwaysRetain candidates are always admitted without eviction.
 * AlwaysRetain cached items are never counted or chosen for eviction. NeverRetain candidates, and
 * every other candidate when the limit is below one, are rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
    public class DefaultRuleApplicationCachePolicy : IRuleApplicationCachePolicy
    {
        public static readonly int DefaultCacheDepth = 25;

        private static int GetDefaultCacheDepthFromConfig()
        {
            try
            {
                return RuntimeConfig.CompiledApplicationCacheDepth;
            }
            catch (Exception err)
            {
                // Any failure reading the configured depth is rethrown as a RuleException wrapping
                // the original error.
                throw new RuleException("Unable to parse <ruleEngine compiledApplicationCacheDepth=\"\"/> attribute from .config file.", err);
            }
        }
        public int CacheDepthLimit { get; private set; }

        public DefaultRuleApplicationCachePolicy(int cacheDepthLimit)
        {
            // Negative limits become 0, which makes AllowCacheEntry reject every candidate that is
            // not AlwaysRetain.
            CacheDepthLimit = cacheDepthLimit < 0 ? 0 : cacheDepthLimit;
        }

        public DefaultRuleApplicationCachePolicy()
            : this(GetDefaultCacheDepthFromConfig())
        {
        }

        public virtual bool AllowCacheEntry(RuleApplicationReference candidate,
            IEnumerable<RuleApplicationReference> cachedItems,
            out IEnumerable<RuleApplicationReference> itemsToExpire)
        {
            if (candidate.CacheRetention == CacheRetention.AlwaysRetain)
            {
                itemsToExpire = null;
                return true;
            }

            if (CacheDepthLimit < 1
                || candidate.CacheRetention == CacheRetention.NeverRetain)
            {
                itemsToExpire = null;
                return false;
            }

            var retainedItems = cachedItems
                .Where(item => item.CacheRetention != CacheRetention.AlwaysRetain)
                .ToArray();

            var count = retainedItems.Length;

            // Example: with a limit of 25 and 27 evictable entries, 27 - 25 + 1 = 3 are expired.
            // That leaves 24, and with the new candidate the count is 25. Lowest weight goes
            // first, then the oldest last lookup.
            if (count >= CacheDepthLimit)
            {
                // Expire the lowest priority oldest look
                itemsToExpire = retainedItems.OrderBy(entry => entry.CacheRetention.Weight)
                    .ThenBy(entry => entry.LastCacheLookup.Value)
                    .Take(count - CacheDepthLimit + 1);
                return true;
            }

            // Below the limit the candidate is admitted with nothing to expire.
            itemsToExpire = null;
            return true;
        }
    }
}
