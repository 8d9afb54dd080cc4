/*
 * Holds the compiled form of one rule application. It keeps rule application info (metadata) that
 * is built once from the definition, one delegate cache per distinct CompileSettings, metric
 * schemas per container info, and a data container cache. Compile first gets or builds the
 * metadata and then, if asked, compiles delegates by running an idle rule engine against the cache
 * for the given settings. It logs merged statistics only when one of those steps did real work.
 * Delegate compilation reads _ruleAppInfo and _ruleSets, so it needs metadata built first, and
 * building new metadata clears every delegate cache. Both steps take the same finite-timeout
 * compile lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Runtime.Configuration;
using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Data.Caching;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;

namespace IxbeLix.Runtime
{
    internal sealed class CompiledRuleApplication
    {
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        internal const string COMPILE_LOCK_TIMEOUT_DEFAULT = "00:30:00";

        /// <summary>
        /// One lock serializes both metadata building and delegate compilation; each Acquire call
        /// passes a timeout and a session id.
        /// </summary>
        private readonly FiniteTimeoutLockAcquisitor _compileLock;
        private readonly IContainerFactory _containerFactory;
        /// <summary>
        /// Keyed by value: settings with equal log options and core counts share one DelegateCache.
        /// </summary>
        private readonly ConcurrentDictionary<CompileSettings, DelegateCache> _delegateCaches;
        /// <summary>
        /// Filled lazily by GetMetricSchema; ClearCaches does not touch this dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<IContainerInfo, MetricSchema> _metricSchemas;
        private readonly RuleApplicationDataContainerCache _dataContainerCache;
        private TimeSpan _metadataCompileTime;
        private DateTimeOffset? _metadataCompileTimestamp;
        private IRuleApplicationInfo _ruleAppInfo;
        private IRuleSetInfo[] _ruleSets;

        /// <summary>
        /// Makes sure the delegate cache for these settings is compiled. If the cache already has a
        /// compile timestamp it reports false and does nothing. Otherwise it builds a throwaway
        /// session with an empty Guid, default settings whose log options come from
        /// compileSettings, and an idle rule engine, and lets the cache compile against it.
        /// </summary>
        private void CompileDelegates(CompileSettings compileSettings, CompileStatistics stats, out bool didCompileDelegates)
        {
            // Fetched before taking the lock; the timestamp check inside the lock is what stops a
            // second caller from compiling the same cache twice.
            var delegateCache = _delegateCaches.GetOrAdd(compileSettings, key => new DelegateCache());

            using (_compileLock.Acquire("CompileDelegates", RuntimeConfig.CompileLockAcquisitionTimeout, stats.SessionId))
            {
                if (delegateCache.DelegateCompileTimestamp.HasValue == true)
                {
                    didCompileDelegates = false;
                    return;
                }

                // The Lazy reads the _ruleAppInfo field when first used, not when it is created.
                var ruleAppInfo = new Lazy<IRuleApplicationInfo>(() => _ruleAppInfo);
                var sessionSettings = RuleSessionSettings.CreateDefault(ruleAppInfo);
                sessionSettings.LogOptions = compileSettings.LogOptions;
                var sessionStatistics = new RuleSessionStatistics(Guid.Empty, ruleAppInfo, () => sessionSettings, () => stats.RequestId);
                var sessionState = new SessionState(Guid.Empty, () => ContainerFactory, () => _ruleAppInfo, sessionStatistics, sessionStatistics, () => stats.RequestId);

                // Looks up the same settings key as delegateCache above and hands the cache to the
                // engine arguments.
                var compiledDelegateCache = GetDelegateCache(compileSettings);

                var ruleEngineArguments = new RuleEngineArguments(Guid.Empty, sessionState, _ruleAppInfo,
                            sessionSettings, compileSettings,
                            new StateContainerXmlSerializer(true), null, compiledDelegateCache,
                            DateTime.MinValue, _metadataCompileTime, 0,
                            new IdleMessage[0], _ruleSets, HighResolutionTimer.Instance);

                var ruleEngine = RuleEngine.CreateIdle(ruleEngineArguments);

                // The cache reports whether it actually compiled anything this time.
                didCompileDelegates = delegateCache.Compile(ruleEngine);

                if (didCompileDelegates == true)
                {
                    // Compile time is added to the statistics only when a compile really happened.
                    stats.FunctionCompileTime.Add(delegateCache.LastDelegateCompileElapsedTime);
                }
            }
        }

        public CompiledRuleApplication(RuleApplicationReference ruleAppReference)
        {
            _compileLock = new FiniteTimeoutLockAcquisitor(GetType().Name);
            _metadataCompileTime = TimeSpan.Zero;

            // Pooled containers when the reference asks to reuse internal state objects, fresh
            // ones otherwise.
            _containerFactory = !ruleAppReference.ReuseInternalStateObjects
                                    ? new DefaultContainerFactory()
                                    : new PooledContainerFactory();

            _delegateCaches = new ConcurrentDictionary<CompileSettings, DelegateCache>();
            _metricSchemas = new ConcurrentDictionary<IContainerInfo, MetricSchema>();
            _dataContainerCache = new RuleApplicationDataContainerCache();
        }

        public IContainerFactory ContainerFactory
        {
            get { return _containerFactory; }
        }

        /// <summary>
        /// Gets the time at which the rule application info was last compiled.
        /// </summary>
        public DateTimeOffset? InfoCompileTimestamp
        {
            get { return _metadataCompileTimestamp; }
        }

        /// <summary>
        /// Gets the elapsed time for the last compile of rule application info.
        /// </summary>
        public TimeSpan LastInfoCompileElapsedTime
        {
            get { return _metadataCompileTime; }
        }

        /// <summary>
        /// Gets the compile time for a delegate cache based on the given settings.
        /// </summary>
        public DateTimeOffset? GetDelegateCompileTimestamp(CompileSettings settings)
        {
            DelegateCache existing;
            // Settings that were never requested, or were dropped by ClearCaches, give null here
            // rather than an error.
            if (!_delegateCaches.TryGetValue(settings, out existing))
            {
                return null;
            }
            return existing.DelegateCompileTimestamp;
        }

        /// <summary>
        /// Gets the elapsed time for last compile of a delegate cache based on the given settings.
        /// </summary>
        public TimeSpan GetLastDelegateCompileElapsedTime(CompileSettings settings)
        {
            DelegateCache existing;
            if (!_delegateCaches.TryGetValue(settings, out existing))
            {
                // Mirrors GetDelegateCompileTimestamp: unknown settings report zero elapsed time.
                return TimeSpan.Zero;
            }
            return existing.LastDelegateCompileElapsedTime;
        }

        /// <summary>
        /// Gets whether or not the source rule app has compile errors
        /// or returns <c>null</c> if metadata is not yet compiled.
        /// </summary>
        public bool? HasErrors
        {
            get { return _ruleAppInfo == null ? null : _ruleAppInfo.HasErrors; }
        }

        public RuleApplicationDataContainerCache DataContainerCache
        {
            get { return _dataContainerCache; }
        }

        public void ClearCaches()
        {
            // Drops every delegate cache, so each settings value must compile again on its next
            // use; metadata and metric schemas stay.
            _delegateCaches.Clear();
            _containerFactory.ClearContainers();
            _dataContainerCache.Clear();
        }

        public IEnumerable<CompileSettings> GetCompileSettings()
        {
            // Includes settings whose cache was created by GetOrAdd but not yet compiled.
            return _delegateCaches.Keys;
        }

        public bool HasCompiledMetadata
        {
            get { return _ruleAppInfo != null; }
        }

        public bool UsedMetadataIxbeLixExecutionLog { get; set; }

        public IRuleSetInfo[] RuleSets
        {
            get { return _ruleSets; }
        }

        /// <summary>
        /// Always ensures metadata, which throws CompileException when the rule app has errors, and
        /// compiles delegates only when compileFunctions is true. A log entry is written only if
        /// one of those steps did work.
        /// </summary>
        public void Compile(RuleApplicationCacheEntry cacheEntry, CompileSettings compileSettings,
            CompileStatistics compileStats, bool compileFunctions)
        {
            var didCompileMetadata = false;
            var didCompileDelegates = false;

            var ruleAppInfo = GetRuleApplicationInfo(cacheEntry, compileStats, out didCompileMetadata);
            var lazyRuleAppInfo = new Lazy<IRuleApplicationInfo>(() => ruleAppInfo);

            if (compileFunctions == true)
            {
                CompileDelegates(compileSettings, compileStats, out didCompileDelegates);
            }

            if (didCompileMetadata == false && didCompileDelegates == false)
            {
                return;
            }

            // This session exists only to format the report; its own log options are forced to
            // SummaryStatistics.
            var sessionSettings = RuleSessionSettings.CreateDefault(new Lazy<IRuleApplicationInfo>(() => ruleAppInfo));

            // NOTE: Forcing to always be SummaryStatistics even if set to None since this is mostly only used for Logging.
            sessionSettings.LogOptions = EngineLogOptions.SummaryStatistics;

            var sessionStatistics = new RuleSessionStatistics(
                compileStats.SessionId, lazyRuleAppInfo,
                () => sessionSettings, () => compileStats.RequestId);

            // The caller's compile log options govern how the compile statistics are merged,
            // separately from the forced session log options.
            sessionStatistics.MergeCompileStats(compileStats, compileSettings.LogOptions);

            Logger.LogInformation(
                this, RuleSessionStatistics.GetLastCompileRunningTotalAllReport(sessionStatistics, compileStats.IsBackgroundCompilation,
                        cacheEntry.Reference.EnableBackgroundCompilation),
                false);
        }

        /// <summary>
        /// Builds rule application info only on the first call. Later calls return the stored info
        /// and set didCompileMetadata to false. Whether new or stored, info with errors is logged
        /// and thrown as a CompileException on every call.
        /// </summary>
        public IRuleApplicationInfo GetRuleApplicationInfo(RuleApplicationCacheEntry cacheEntry, CompileStatistics stats, out bool didCompileMetadata)
        {
            // The start time is taken before the lock, so the recorded metadata compile time
            // includes any time spent waiting for the lock.
            var metadataCompileStart = HighResolutionTimer.Instance.UtcNow;

            ImplicitCaster.CastInt64ToInt32(0);

            using (_compileLock.Acquire("GetRuleApplicationInfo", RuntimeConfig.CompileLockAcquisitionTimeout, stats.SessionId))
            {
                if (HasCompiledMetadata == false)
                {
                    didCompileMetadata = true;
                    RuleApplicationReference reference;
                    RuleApplicationDef ruleAppDef;
                    // Reference and definition are read together under the cache entry's
                    // invalidation lock, so the definition matches the reference captured here;
                    // the nested lock is held inside the compile lock.
                    using (cacheEntry.CheckInvalidationLock.Acquire("GetRuleApplicationInfo", RuntimeConfig.CompileLockAcquisitionTimeout, stats.SessionId))
                    {
                        reference = cacheEntry.Reference;
                        ruleAppDef = reference.GetRuleApplicationDef(stats);
                    }
                    var infoProvider = reference.GetInfoProvider(ruleAppDef);
                    // Building the info runs outside the inner lock but still under the compile
                    // lock.
                    var ruleAppInfo = BuildEngine.BuildRuleApplicationInfo(infoProvider, ruleAppDef, PlatformValidation.IxbeLix);

                    // Need to clear the rules caches if we have successfully built a new _ruleAppInfo.
                    this.ClearCaches();

                    // Assigned only after a successful build and the cache clear; if
                    // BuildRuleApplicationInfo throws, HasCompiledMetadata stays false and the
                    // next call retries.
                    _ruleAppInfo = ruleAppInfo;

                    var ruleSets = new List<IRuleSetInfo>();

                    // The rule sets are copied into an array once, and RuleSets returns that array
                    // without rebuilding it.
                    foreach (var ruleSetInfo in ruleAppInfo.InfoDataProvider.GetInfos<IRuleSetInfo>())
                    {
                        ruleSets.Add(ruleSetInfo);
                    }

                    _ruleSets = ruleSets.ToArray();
                    var metadataCompileEnd = HighResolutionTimer.Instance.UtcNow;
                    _metadataCompileTimestamp = metadataCompileEnd;
                    // Example: started at 10.000 s and ended at 10.250 s gives 250 ms, which is
                    // stored and added to the statistics.
                    _metadataCompileTime = metadataCompileEnd.Subtract(metadataCompileStart);
                    stats.MetadataCompileTime.Add(_metadataCompileTime);
                }
                else
                {
                    didCompileMetadata = false;
                }

                // This check also runs when the metadata was already built, so a rule app with
                // errors keeps throwing on each call.
                if (_ruleAppInfo.HasErrors == true)
                {
                    var compileException = new CompileException(_ruleAppInfo);
                    Logger.LogError(this, compileException, _ruleAppInfo.Name, stats.RequestId);
                    throw compileException;
                }
            }

            return _ruleAppInfo;
        }

        public DelegateCache GetDelegateCache(CompileSettings compileSettings)
        {
            // Creates an empty, uncompiled cache when none exists; compiling it is left to
            // CompileDelegates.
            return _delegateCaches.GetOrAdd(compileSettings, key => new DelegateCache());
        }

        public MetricSchema GetMetricSchema(IContainerInfo containerInfo)
        {
            // Each property gets its position in the ordered element list as its index. For three
            // elements the indexes are 0, 1 and 2, because Count is read before each Add.
            return _metricSchemas.GetOrAdd(containerInfo, key =>
                                                                {
                                                                    var metricProperties =
                                                                        new List<MetricProperty>();
                                                                    foreach (var childInfo in MetricSchema.GetOrderedMetricElements(containerInfo))
                                                                    {
                                                                        metricProperties.Add(new MetricProperty(childInfo, metricProperties.Count));
                                                                    }
                                                                    return new MetricSchema(metricProperties);
                                                                }
                    );
        }
    }
}
