using System;
using System.Linq;
using System.Threading.Tasks;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Defines how to obtain the rule application definition.
	/// </summary>
	public abstract class RuleApplicationReference : IEquatable<RuleApplicationReference>
	{
        /// <summary>
        /// The default value of <see cref="RuleApplicationReference.EnableBackgroundCompilation"/>
        /// </summary>
        internal const bool EnableBackgroundCompilationDefault = false;

		private readonly Func<RuleApplicationDef, IRuleAppInfoProvider> _infoProviderFactory;
		private DateTimeOffset? _lastCacheLookup;
		private CacheRetention _cacheRetention = CacheRetention.Default;

		/// <summary>
		/// The current background compilation status of this reference.
		/// </summary>
		internal BackgroundCompilationStatus BackgroundCompilationStatus;

		/// <summary>
		/// Initializes the reference object wrapper.
		/// </summary>
		protected RuleApplicationReference()
		{
			// Every reference uses the in-memory info provider; this base constructor provides no
			// other factory.
			_infoProviderFactory = InMemoryRuleAppInfoProvider.CreateNew;
			Statistics = new RuleApplicationStatistics(this);

			// This runs before any handler can be attached, so it only sets the initial state.
			OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.Idle);
			EnableBackgroundCompilation = RuntimeConfig.EnableBackgroundCompilation;
		}

        /// <summary>
        /// Raised when the background compilation status has changed.
        /// </summary>
        internal event BackgroundCompilationStatusChanged BackgroundCompilationStatusChanged;

		internal void OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus status)
		{
			BackgroundCompilationStatus = status;

			BackgroundCompilationStatusChanged?.Invoke(this, new EventArgs<BackgroundCompilationStatus>(status));
		}

		internal bool HasBackgroundCompilationStatusChangeEventHandler => BackgroundCompilationStatusChanged != null;

        internal IRuleAppInfoProvider GetInfoProvider(RuleApplicationDef ruleApplicationDef)
		{
			return _infoProviderFactory(ruleApplicationDef);
	    }

		/// <summary>
		/// Returns true only when a synchronous check finds a changed source. In background mode it
		/// always returns false, and any replacement is applied later by the background task.
		/// References that are not idle, or cannot check their source, are never invalidated.
		/// </summary>
		internal bool IsInvalidatedBySource(CompileStatistics stats, System.Collections.Generic.IEnumerable<CompileSettings> compileSettings)
		{
		    if (BackgroundCompilationStatus != BackgroundCompilationStatus.Idle || !CanCheckSourceHasChanged)
		        return false;

		    if (EnableBackgroundCompilation)
		    {
				// External types check through the protected parameterless SourceHasChanges;
				// internal ones use the overload that takes statistics, which is timed
				// differently.
				return IsExternalType
					? CheckForUpdatedRuleApplicationAsync(stats, compileSettings, SourceHasChanges)
					: CheckForUpdatedRuleApplicationAsync(stats, compileSettings, () => SourceHasChanges(stats));
			}

			return IsExternalType
				? stats.RecordDuration(stats.CatalogRuleApplicationVersionCheckTime, SourceHasChanges, true)
				: SourceHasChanges(stats);
		}

		internal virtual bool IsExternalType => true;

		internal virtual bool SourceHasChanges(CompileStatistics stats)
		{
			return false;
		}

		internal virtual bool ReuseInternalStateObjects => true;

	    internal virtual RuleApplicationDef GetRuleApplicationDef(CompileStatistics stats)
	    {
	        return IsExternalType
	            ? stats.RecordDuration(stats.CatalogRuleApplicationDownloadTime, GetRuleApplicationDef, true)
	            : GetRuleApplicationDef();
	    }

		/// <summary>
		/// Returns the rule application definition read from its source.
		/// </summary>
		public abstract RuleApplicationDef GetRuleApplicationDef();

        internal void SetCacheRetention(CacheRetention cacheRetention)
	    {
	        _cacheRetention = cacheRetention;
	    }

        internal void SetLastCacheLookup(DateTimeOffset? lastCacheLookup)
        {
            _lastCacheLookup = lastCacheLookup;
        }

		/// <summary>
		/// Merges the two references, such as newly created wrapper RuleApplicationReference object from a previously cached one.
		/// </summary>
		internal void MergeNewReference(RuleApplicationReference newReference)
		{
			// Ids are compared ordinally and the exact runtime types must match. Only the same
			// revision may be merged.
			if (newReference == null || GetType() != newReference.GetType() || !Id.Equals(newReference.Id, StringComparison.Ordinal))
				throw new RuleException("Cannot merge new RuleApplicationReference that does not target the same revision.");

			// Merge background compilation event
			if (newReference.BackgroundCompilationStatusChanged != null)
			{
				BackgroundCompilationStatusChanged += newReference.BackgroundCompilationStatusChanged;
				// The handlers move rather than being copied, so a later merge of the same new
				// reference does not register them twice.
				newReference.BackgroundCompilationStatusChanged = null;
			}

			EnableBackgroundCompilation = newReference.EnableBackgroundCompilation;

			// Allow custom behaviors to reconcile new info
			MergeNewReferenceBehaviorsWithCachedEntry(newReference);
		}

		/// <summary>
		/// If metadata based behaviors was passed to new reference, merge with the cached reference.
		/// </summary>
		protected virtual void MergeNewReferenceBehaviorsWithCachedEntry(RuleApplicationReference newReference)
        {
        }

		/// <summary>
		/// Starts the source check on a background task and always returns false, so the caller
		/// keeps using the current entry. The status stays non-idle until the task finishes, which
		/// stops IsInvalidatedBySource from starting a second check meanwhile.
		/// </summary>
		internal bool CheckForUpdatedRuleApplicationAsync(CompileStatistics compileStats, System.Collections.Generic.IEnumerable<CompileSettings> compileSettings, Func<bool> checkForUpdatedRuleApplicationSync)
		{
			OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.CheckingForUpdatedRevision);
			compileStats.IsBackgroundCompilation = true;
			DateTime startTime = compileStats.Timer.UtcNow;
			Task.Factory.StartNew(checkForUpdatedRuleApplicationSync)
				.ContinueWith(checkForUpdatedRuleApplicationTask =>
				{
					if (IsExternalType)
						compileStats.CatalogRuleApplicationVersionCheckTime.Add(compileStats.Timer.GetDuration(startTime));

					if (checkForUpdatedRuleApplicationTask.IsFaulted)
					{
						string errorMessage = (checkForUpdatedRuleApplicationTask.Exception != null && checkForUpdatedRuleApplicationTask.Exception.InnerExceptions.Count > 0
							? checkForUpdatedRuleApplicationTask.Exception.InnerExceptions[0].Message
							: "Unknown Error.");

						Logger.LogWarning(this, "Error occurred during background revision check of rule application reference: " + errorMessage);
						OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.Error);

						// If this fails, remove from cache so it next time it will try again
						RuleApplicationCache.Instance.Remove(this);
					}
					else
					{
						if (checkForUpdatedRuleApplicationTask.Result)
						{
							OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.CompilingRuleApplication);

							// Compile rule application
							var compiledApp = new CompiledRuleApplication(this);
							try
							{
                                // With no recorded compile settings, the default settings are
                                // compiled, so the replacement entry is never left without
                                // functions.
                                var compileSettingsArray = compileSettings as CompileSettings[] ?? compileSettings.ToArray();
                                if (compileSettingsArray.Length > 0)
                                {
                                    foreach (var compileSetting in compileSettingsArray)
                                        compiledApp.Compile(new RuleApplicationCacheEntry(this, compiledApp),
                                            compileSetting, compileStats, true);
								}
								else
								{
									compiledApp.Compile(new RuleApplicationCacheEntry(this, compiledApp), CompileSettings.Default, compileStats, true);
								}

								// Replace cache item with compiled rule application
								RuleApplicationCache.Instance.UpdateCacheEntryFromBackgroundCompile(new RuleApplicationCacheEntry(this, compiledApp));

								// Done!
								OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.Idle);
							}
							catch (Exception ex)
							{
								Logger.LogWarning(this, "Error occurred during background compilation of rule application reference: " + ex.Message);
								RuleApplicationCache.Instance.Remove(this);
								OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.Error);
							}
						}
						else
						{
							OnBackgroundCompilationStatusChanged(BackgroundCompilationStatus.Idle);
						}
					}
				});

			return false;
		}

	    public static implicit operator RuleApplicationReference(RuleApplicationDef ruleAppDef)
	    {
	        return new InMemoryRuleApplicationReference(ruleAppDef);
	    }

	    public static implicit operator RuleApplicationReference(string ruleApplicationDefPath)
	    {
	        return new FileSystemRuleApplicationReference(ruleApplicationDefPath);
	    }

        /// <summary>
        /// Gets or sets the cache retention policy required for this rule application.
        /// </summary>
	    public CacheRetention CacheRetention
	    {
	        get { return _cacheRetention; }
            set
	        {
	            RuleApplicationReference previouslyCachedReference;
	            // The setter never assigns the field directly; the cache applies the retention to
	            // whichever reference object it keeps, which may be an earlier equal reference and
	            // not this one.
	            RuleApplicationCache.Instance.EnsureReferenceCached(this, value, Guid.Empty, out previouslyCachedReference);
            }
        }

        /// <summary>
        /// Gets the last time this reference was looked up in the cache.  Null if not cached.
        /// </summary>
	    public DateTimeOffset? LastCacheLookup
	    {
	        get { return _lastCacheLookup; }
	    }

        /// <summary>
        /// Gets the date and time of the last metadata compile of this rule application reference.
        /// </summary>
	    public DateTimeOffset? LastMetadataCompile
	    {
	        get
	        {
	            return RuleApplicationCache.Instance.GetMetadataCompileTimestamp(this);
	        }
	    }

		/// <summary>
		/// Gets the date and time of the last function compile of this rule application reference.
		/// </summary>
		public DateTimeOffset? GetLastFunctionCompile(CompileSettings settings)
		{
            return RuleApplicationCache.Instance.GetFunctionCompileTimestamp(this, settings);
		}

        /// <summary>
        /// Gets whether the rule application is in the cache or not.
        /// </summary>
		public bool IsCached
		{
			get
			{
				return RuleApplicationCache.Instance.Contains(this);
			}
		}

	    /// <summary>
	    /// Gets whether this rule application has been compiled or not.
	    /// </summary>
	    public bool IsCompiled
	    {
	        get
	        {
				return RuleApplicationCache.Instance.IsCompiled(this);
	        }
	    }

	    /// <summary>
		/// Compiles the rule application into memory so that it does not need to be resolved
		/// per rule session creation
		/// </summary>
		public void Compile()
		{
			RuleSession.RuleApplicationCache.Add(this, CacheRetention.Default);
		}

		/// <summary>
		/// Compiles rule application cache if this rule application was not already in-memory
		/// </summary>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache. Defaults to CacheRetention.Default.</param>
		/// <remarks>This method can be used to ensure a certain cache <see cref="IxbeLix.Runtime.CacheRetention"/> is employed for the rule application.</remarks>
		public void Compile(CacheRetention cacheRetention)
		{
			RuleSession.RuleApplicationCache.Add(this, cacheRetention);
		}

		/// <summary>
		/// Compiles rule application cache if this rule application was not already in-memory
		/// </summary>
		/// <param name="compileSettings">Compile settings to use if compiling. If the revision is already in memory in the rule application cache, then the previous compile settings will be used instead.</param>
		public void Compile(CompileSettings compileSettings)
		{
			RuleSession.RuleApplicationCache.Add(this, CacheRetention.Default, compileSettings);
		}

		/// <summary>
		/// Compiles rule application cache if this rule application was not already in-memory
		/// </summary>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache. Defaults to CacheRetention.Default.</param>
		/// <param name="compileSettings">Compile settings to use if compiling. If the revision is already in memory in the rule application cache, then the previous compile settings will be used instead.</param>
		/// <remarks>This method can be used to ensure a certain cache <see cref="IxbeLix.Runtime.CacheRetention"/> is employed for the rule application.</remarks>
		public void Compile(CacheRetention cacheRetention, CompileSettings compileSettings)
		{
			RuleSession.RuleApplicationCache.Add(this, cacheRetention, compileSettings);
		}

		/// <summary>
		/// Flushes only compiled function assemblies from top project element.
		/// </summary>
		/// <remarks>
		/// Metadata that was deserialized remains throughout the lifetime of the cached rule application instance.
		/// </remarks>
		public void ClearCompiledFunctions()
		{
			RuleApplicationCache.Instance.ClearCompiledFunctions(this);
		}

		public RuleApplicationStatistics Statistics { get; }

		/// <summary>
		/// Gets the string of the compound keys that identifies this revision uniquely.
		/// </summary>
		public abstract string Id { get; }

		public override int GetHashCode()
		{
		    // This exists to fail loudly: a derived type without its own hash would break lookups
		    // in the cache dictionary, which is keyed by reference.
		    throw new NotImplementedException("GetHashCode() must be implemented on all derived classes.");
		}

	    public override bool Equals(object obj)
		{
			if (!(obj is RuleApplicationReference whom))
				return false;

			return Equals(whom);
		}

		public abstract bool Equals(RuleApplicationReference other);

		public override string ToString()
		{
			return Id;
		}

		/// <summary>
		/// Gets or sets whether revision checks and recompilation run in the background.
		/// </summary>
		public bool EnableBackgroundCompilation { get; set; }

	    protected abstract bool SourceHasChanges();

	    protected abstract bool CanCheckSourceHasChanged { get; }
	}
}
