/*
 * Pairs a rule application reference with its compiled application and a lock of its own; the
 * cache's GetCacheEntry holds that lock while checking whether the source changed, so these checks
 * are serialized per entry rather than under the cache-wide lock.
 */
using IxbeLix.Common.Threading;
using IxbeLix.Repository;

namespace IxbeLix.Runtime
{
    /// <summary>
    /// Information about a cached rule application.
    /// </summary>
    internal sealed class RuleApplicationCacheEntry
    {
        private readonly FiniteTimeoutLockAcquisitor _checkInvalidationLock;
        private readonly RuleApplicationReference _reference;

        public RuleApplicationReference Reference
        {
            get { return _reference; }
        }

        public CompiledRuleApplication CompiledApp { get; private set; }

        public FiniteTimeoutLockAcquisitor CheckInvalidationLock
        {
            get { return _checkInvalidationLock; }
        }

        public RuleApplicationCacheEntry(RuleApplicationReference reference, CompiledRuleApplication compiledApp)
        {
            // Each entry gets a fresh lock, so an entry swapped in after a background compile does
            // not share the old entry's lock.
            _checkInvalidationLock = new FiniteTimeoutLockAcquisitor(GetType().Name);
            _reference = reference;
            CompiledApp = compiledApp;
        }
    }
}
