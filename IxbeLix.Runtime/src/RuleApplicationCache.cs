using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Threading;
using IxbeLix.Repository;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// The cache used by rule sessions for holding compiled rule application information. This static singleton provides
	/// several means for controlling the cache behavior.
	/// </summary>
	public sealed class RuleApplicationCache : IEnumerable<RuleApplicationReference>
	{
        /// <summary>
        /// The one and only instance of the singleton rule application cache.
        /// </summary>
        internal static RuleApplicationCache Instance = new RuleApplicationCache();

		private readonly FiniteTimeoutLockAcquisitor _cacheLock = new FiniteTimeoutLockAcquisitor(typeof(RuleApplicationCache).Name);
		private readonly Dictionary<RuleApplicationReference, RuleApplicationCacheEntry> _cacheEntries = new Dictionary<RuleApplicationReference, RuleApplicationCacheEntry>();
		private IRuleApplicationCachePolicy _cachePolicy = new DefaultRuleApplicationCachePolicy(RuntimeConfig.CompiledApplicationCacheDepth);
		private DateTime _startTimeUtc = DateTime.UtcNow;

		private RuleApplicationCache()
		{
		}

		private RuleApplicationReference PreCompileReference(
			RuleApplicationReference reference,
			CacheRetention cacheRetention,
			CompileSettings compileSettings,
			bool compileFunctions)
		{
		    try
		    {
				// Guid.Empty stands in for the session id because a pre-compile does not run
				// inside a rule session.
				CompileStatistics stats = new CompileStatistics(Guid.Empty, HighResolutionTimer.Instance);
				RuleApplicationCacheEntry cacheEntry = GetCacheEntry(reference, cacheRetention, stats);
				// Compiling happens outside the cache-wide lock, which is released inside
				// GetCacheEntry, so other references can be looked up while this one compiles.
				cacheEntry.CompiledApp.Compile(cacheEntry, compileSettings, stats, compileFunctions);
				// The entry's reference is returned rather than the argument, because when the
				// same revision is already cached the argument was merged into the older reference
				// object.
				return cacheEntry.Reference;
			}
			catch (Exception ex)
			{
				// The error is logged and then rethrown unchanged, so callers still see the
				// original exception.
				Logger.LogError(this, ex);
				throw;
			}
		}

		/// <summary>
		/// Finds or creates the entry for a reference under the cache-wide lock. A cached reference
		/// object is kept and the new one is merged into it, so handlers and metadata accumulate on
		/// a single object per revision. If the retention differs from the cached one, the entry is
		/// dropped and rebuilt. previouslyCachedReference is null only when nothing equal to the
		/// reference was cached.
		/// </summary>
		internal RuleApplicationCacheEntry EnsureReferenceCached(RuleApplicationReference reference, CacheRetention cacheRetention, Guid sessionId,
			out RuleApplicationReference previouslyCachedReference)
		{
			RuleApplicationCacheEntry cacheEntry;

			// Acquire cache-wide lock
			using (_cacheLock.Acquire("EnsureReferenceCached", RuntimeConfig.CompileLockAcquisitionTimeout, sessionId))
			{
				bool createNewCacheEntry;
				if (_cacheEntries.TryGetValue(reference, out cacheEntry))
				{
				    previouslyCachedReference = cacheEntry.Reference;

                    // Merge new reference metadata with the previously cached reference object including its metadata
					if (!ReferenceEquals(previouslyCachedReference, reference))
					{
						// Merging throws if the two references differ in type or Id, so this only
						// succeeds for the same revision.
						previouslyCachedReference.MergeNewReference(reference);
						// From here on, the code works with the cached object so that retention
						// and lookup time are stamped on the reference the cache actually holds.
						reference = previouslyCachedReference;
					}

					// cache retentions match
					if (cacheRetention.Equals(previouslyCachedReference.CacheRetention))
					{
						// Don't forcefully remove existing cache
						createNewCacheEntry = false;
					}
					// cache retentions mismatch
					else
					{
						// The old entry was already loaded into cacheEntry, which stays non-null,
						// so it is re-inserted below under the new retention instead of being
						// recompiled.
						_cacheEntries.Remove(previouslyCachedReference);
						createNewCacheEntry = true;
					}
				}
				else
				{
					previouslyCachedReference = null;
					createNewCacheEntry = true;
				}
				// This covers both the new-entry path and the mismatch path, where the merged
				// reference still carries its old retention.
				if (!cacheRetention.Equals(reference.CacheRetention))
				{
				    reference.SetCacheRetention(cacheRetention);
				}

                // Create new Rule Application instance definition
                if (createNewCacheEntry)
                {
                    if (cacheEntry == null)
                    {
                        cacheEntry = new RuleApplicationCacheEntry(reference, new CompiledRuleApplication(reference));
                    }

					// Check cache policy to see if it's okay to cache this rule application instance
					IEnumerable<RuleApplicationReference> removeReferences;
					try
					{
						// The policy sees a snapshot of the references cached before this one is
						// added. If it refuses, the entry is still returned to the caller but is
						// not stored, so later lookups will build it again.
						if (_cachePolicy.AllowCacheEntry(reference, _cacheEntries.Values.Select(item => item.Reference).ToArray(), out removeReferences))
						{
							_cacheEntries[reference] = cacheEntry;
						}
					}
					catch (Exception ex)
					{
						// Any policy failure is wrapped with the policy's type name, so a custom
						// policy's exception does not surface raw to the caller.
						throw IntegrationExceptionFactory.UnhandledRuleApplicationCachePolicyError(_cachePolicy.GetType().FullName, ex.Message, ex);
					}

					// The removals run even when the policy refused the new entry;
					// removeReferences is always assigned by the out call before this point.
					if (removeReferences != null)
						foreach (RuleApplicationReference removeReference in removeReferences)
							_cacheEntries.Remove(removeReference);
				}

				// Record the time this reference was cached (or verified cached)
				reference.SetLastCacheLookup(HighResolutionTimer.Instance.UtcNow);
			}

			return cacheEntry;
		}

		/// <summary>
		/// Returns the cache entry for a reference, first replacing it if its source has changed
		/// since it was cached. The returned entry may not be compiled yet.
		/// </summary>
		internal RuleApplicationCacheEntry GetCacheEntry(RuleApplicationReference reference, CacheRetention cacheRetention, CompileStatistics stats)
		{
			var sessionId = stats.SessionId;
			RuleApplicationReference previouslyCachedReference;
			// The cache-wide lock is released before the per-entry lock below is taken, so a slow
			// source check does not block lookups of other references.
			var cacheEntry = EnsureReferenceCached(reference, cacheRetention, sessionId, out previouslyCachedReference);

			using (cacheEntry.CheckInvalidationLock.Acquire("GetCacheEntry-CheckSourceInvalidation", RuntimeConfig.CompileLockAcquisitionTimeout, sessionId))
			{
				if (previouslyCachedReference != null && cacheEntry.CompiledApp.HasCompiledMetadata)
				{
					// Check if underlying source structures have changed using reference metadata (may be repository query)
					RuleApplicationReference currentCachedReference;
					var newCacheEntry = EnsureReferenceCached(reference, cacheRetention, sessionId, out currentCachedReference);
					if (!ReferenceEquals(newCacheEntry, cacheEntry))
					{
						// another thread already updated the cache entry while waiting for lock, use that one instead
						return newCacheEntry;
					}
					// Only entries that were already cached and have compiled metadata are checked
					// against their source; a freshly created entry has nothing to invalidate yet.
					if (previouslyCachedReference.IsInvalidatedBySource(stats, cacheEntry.CompiledApp.GetCompileSettings()))
					{
						// cached entry was invalidated, no need to check other locks, since those only apply
						// to the cached entry that was just invalidated
						using (_cacheLock.Acquire("GetCacheEntry-ReplaceInvalidatedCacheEntry", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
						{
							Remove(reference);
							// The result replaces cacheEntry, so the caller gets a fresh,
							// uncompiled entry for the same reference rather than the invalidated
							// one.
							cacheEntry = EnsureReferenceCached(reference, cacheRetention, sessionId, out previouslyCachedReference);
						}
					}
				}
			}

			return cacheEntry;
		}

		/// <summary>
		/// Returns null when the reference is not cached.
		/// </summary>
		internal DateTimeOffset? GetMetadataCompileTimestamp(RuleApplicationReference reference)
		{
			using (_cacheLock.Acquire("GetMetadataCompileTimestamp", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry cache;
				if (_cacheEntries.TryGetValue(reference, out cache))
					return cache.CompiledApp.InfoCompileTimestamp;
			}

			return null;
		}

	    /// <summary>
	    /// Returns zero when the reference is not cached.
	    /// </summary>
	    internal TimeSpan GetMetadataCompileTime(RuleApplicationReference reference)
	    {
            using (_cacheLock.Acquire("GetMetadataCompileTime", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
            {
                RuleApplicationCacheEntry cache;
                if (_cacheEntries.TryGetValue(reference, out cache))
                    return cache.CompiledApp.LastInfoCompileElapsedTime;
            }

            return TimeSpan.Zero;
        }

		/// <summary>
		/// Returns null when the reference is not cached.
		/// </summary>
		internal DateTimeOffset? GetFunctionCompileTimestamp(RuleApplicationReference reference, CompileSettings settings)
		{
			using (_cacheLock.Acquire("GetFunctionCompileTimestamp", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry cache;
				if (_cacheEntries.TryGetValue(reference, out cache))
					return cache.CompiledApp.GetDelegateCompileTimestamp(settings);
			}

			return null;
		}

		/// <summary>
		/// Returns zero when the reference is not cached.
		/// </summary>
		internal TimeSpan GetFunctionCompileTime(RuleApplicationReference reference, CompileSettings settings)
		{
			using (_cacheLock.Acquire("GetFunctionCompileTime", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry cache;
				if (_cacheEntries.TryGetValue(reference, out cache))
					return cache.CompiledApp.GetLastDelegateCompileElapsedTime(settings);
			}

			return TimeSpan.Zero;
		}

		/// <summary>
		/// A reference counts as compiled only if it is cached, its metadata compile took
		/// measurable time, and the compile recorded no errors. An unknown error state (null)
		/// returns false.
		/// </summary>
		internal bool IsCompiled(RuleApplicationReference reference)
		{
			using (_cacheLock.Acquire("IsCompiled", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry cache;
				if (_cacheEntries.TryGetValue(reference, out cache) && cache.CompiledApp.LastInfoCompileElapsedTime > TimeSpan.Zero)
					return cache.CompiledApp.HasErrors.HasValue && !cache.CompiledApp.HasErrors.Value;
			}

			return false;
		}

		internal void ClearCompiledFunctions(RuleApplicationReference reference)
		{
			using (_cacheLock.Acquire("ClearCompiledFunctions", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry cache;
				if (_cacheEntries.TryGetValue(reference, out cache))
					cache.CompiledApp.ClearCaches();
			}
		}

		IEnumerator<RuleApplicationReference> IEnumerable<RuleApplicationReference>.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return Items.GetEnumerator();
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version.
		/// </summary>
		/// <param name="reference">Rule application reference containing information for the rule application to be compiled into the cache.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from <paramref name="reference"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application refrence to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationReference reference)
		{
		    if (reference == null)
		        throw new ArgumentNullException(nameof(reference));

			// With the default settings, only metadata is compiled (compileFunctions is false).
			// The overloads that take CompileSettings also compile functions.
			return PreCompileReference(reference, CacheRetention.Default, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified cache retention policy.
		/// </summary>
		/// <param name="reference">Rule application reference containing information for the rule application to be compiled into the cache.</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from <paramref name="reference"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationReference reference, CacheRetention cacheRetention)
		{
		    if (reference == null)
		        throw new ArgumentNullException(nameof(reference));
            if (cacheRetention == null)
		        throw new ArgumentNullException(nameof(cacheRetention));

			return PreCompileReference(reference, cacheRetention, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified compile settings.
		/// </summary>
		/// <param name="reference">Rule application reference containing information for the rule application to be compiled into the cache.</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from <paramref name="reference"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationReference reference, CompileSettings compileSettings)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
		    if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(reference, CacheRetention.Default, compileSettings, true);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified cache retention policy and compile settings.
		/// </summary>
		/// <param name="reference">Rule application reference containing information for the rule application to be compiled into the cache.</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from <paramref name="reference"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationReference reference, CacheRetention cacheRetention, CompileSettings compileSettings)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            if (cacheRetention == null)
                throw new ArgumentNullException(nameof(cacheRetention));
 		    if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(reference, cacheRetention, compileSettings, true);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version.
		/// </summary>
		/// <param name="ruleApplicationDef">Rule application definition instance to be compiled into the cache.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an adhoc version based on <paramref name="ruleApplicationDef"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationDef ruleApplicationDef)
		{
			if (ruleApplicationDef == null)
			    throw new ArgumentNullException(nameof(ruleApplicationDef));

			// Each call wraps the definition in a new in-memory reference. Whether it hits an
			// existing entry depends on that type's Equals and GetHashCode.
			return PreCompileReference(new InMemoryRuleApplicationReference(ruleApplicationDef), CacheRetention.Default, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified cache retention policy.
		/// </summary>
		/// <param name="ruleApplicationDef">Rule application definition instance to be compiled into the cache.</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an adhoc version based on <paramref name="ruleApplicationDef"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationDef ruleApplicationDef, CacheRetention cacheRetention)
		{
		    if (ruleApplicationDef == null)
		        throw new ArgumentNullException(nameof(ruleApplicationDef));
		    if (cacheRetention == null)
		        throw new ArgumentNullException(nameof(cacheRetention));

		    return PreCompileReference(new InMemoryRuleApplicationReference(ruleApplicationDef), cacheRetention, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified compile settings.
		/// </summary>
		/// <param name="ruleApplicationDef">Rule application definition instance to be compiled into the cache.</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an adhoc version based on <paramref name="ruleApplicationDef"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationDef ruleApplicationDef, CompileSettings compileSettings)
		{
            if (ruleApplicationDef == null)
                throw new ArgumentNullException(nameof(ruleApplicationDef));
		    if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(new InMemoryRuleApplicationReference(ruleApplicationDef), CacheRetention.Default, compileSettings, true);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied version using the specified cache retention policy and compile settings.
		/// </summary>
		/// <param name="ruleApplicationDef">Rule application definition instance to be compiled into the cache.</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an adhoc version based on <paramref name="ruleApplicationDef"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(RuleApplicationDef ruleApplicationDef, CacheRetention cacheRetention, CompileSettings compileSettings)
		{
            if (ruleApplicationDef == null)
                throw new ArgumentNullException(nameof(ruleApplicationDef));
            if (cacheRetention == null)
                throw new ArgumentNullException(nameof(cacheRetention));
            if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(new InMemoryRuleApplicationReference(ruleApplicationDef), cacheRetention, compileSettings, true);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied rule application path.
		/// </summary>
		/// <param name="ruleApplicationPath">Path to an .irproj file that contains a Ruleset information and rules for usage with rule sessions</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an ambient version based on <paramref name="ruleApplicationPath"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(string ruleApplicationPath)
		{
			// Whitespace-only paths are also rejected, with ArgumentNullException.
			if (string.IsNullOrWhiteSpace(ruleApplicationPath))
			    throw new ArgumentNullException(nameof(ruleApplicationPath));

			return PreCompileReference(new FileSystemRuleApplicationReference(ruleApplicationPath), CacheRetention.Default, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied rule application path using the specified cache retention policy.
		/// </summary>
		/// <param name="ruleApplicationPath">Path to an .irproj file that contains a Ruleset information and rules for usage with rule sessions</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an ambient version based on <paramref name="ruleApplicationPath"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(string ruleApplicationPath, CacheRetention cacheRetention)
		{
            if (string.IsNullOrWhiteSpace(ruleApplicationPath))
                throw new ArgumentNullException(nameof(ruleApplicationPath));
            if (cacheRetention == null)
		        throw new ArgumentNullException(nameof(cacheRetention));

            return PreCompileReference(new FileSystemRuleApplicationReference(ruleApplicationPath), cacheRetention, CompileSettings.Default, false);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied rule application path using the specified compile settings.
		/// </summary>
		/// <param name="ruleApplicationPath">Path to an .irproj file that contains a Ruleset information and rules for usage with rule sessions</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an ambient version based on <paramref name="ruleApplicationPath"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(string ruleApplicationPath, CompileSettings compileSettings)
        {
            if (string.IsNullOrWhiteSpace(ruleApplicationPath))
                throw new ArgumentNullException(nameof(ruleApplicationPath));
            if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(new FileSystemRuleApplicationReference(ruleApplicationPath), CacheRetention.Default, compileSettings, true);
		}

		/// <summary>
		/// Pre-compiles the rule application with the supplied rule application path using the specified cache retention policy and compile settings.
		/// </summary>
		/// <param name="ruleApplicationPath">Path to an .irproj file that contains a Ruleset information and rules for usage with rule sessions</param>
		/// <param name="cacheRetention">Cache retention policy for how long this rule application should be retained within the cache.</param>
		/// <param name="compileSettings">Compile settings to use for pre-compiling this rule application.</param>
		/// <returns>Corresponding <see cref="RuleApplicationReference"/> in cache, which may be different from an ambient version based on <paramref name="ruleApplicationPath"/> if there is another reference to the same revision.</returns>
		/// <remarks>This method can be used to pre-compile a given rule application reference to
		/// avoid performance overhead in concurrent loading scenarios. The compile occurs synchronously upon method call.
		/// <para>An out-of-band background task may run after compile to perform reflection optimizations and prevent typical "cold-start" performance hits.</para>
		/// </remarks>
		public RuleApplicationReference Add(string ruleApplicationPath, CacheRetention cacheRetention, CompileSettings compileSettings)
        {
            if (string.IsNullOrWhiteSpace(ruleApplicationPath))
                throw new ArgumentNullException(nameof(ruleApplicationPath));
            if (cacheRetention == null)
                throw new ArgumentNullException(nameof(cacheRetention));
            if (compileSettings == null)
		        throw new ArgumentNullException(nameof(compileSettings));

			return PreCompileReference(new FileSystemRuleApplicationReference(ruleApplicationPath), cacheRetention, compileSettings, true);
		}

		/// <summary>
		/// Removes the specific rule application version from the cache.
		/// </summary>
		/// <param name="reference">Reference metadata for the rule application to remove from the cache.</param>
		public bool Remove(RuleApplicationReference reference)
		{
			if (reference == null)
			    throw new ArgumentNullException(nameof(reference));

			using (_cacheLock.Acquire("Remove", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				RuleApplicationCacheEntry returnItem;
				// The lookup uses equality, but removal uses the stored reference, which is equal
				// to the argument and may be a different object.
				if (_cacheEntries.TryGetValue(reference, out returnItem))
				{
                    // Clear underlying ProgramElement caches.
                    returnItem.CompiledApp.ClearCaches();

					// Remove from cache
					_cacheEntries.Remove(returnItem.Reference);

					// Removed!
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// The background result is applied only if the reference is still cached; if the entry was
		/// removed or cleared during the compile, the result is dropped.
		/// </summary>
		internal void UpdateCacheEntryFromBackgroundCompile(RuleApplicationCacheEntry entry)
		{
			using (_cacheLock.Acquire("UpdateCacheEntryFromBackgroundCompile", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				if (_cacheEntries.ContainsKey(entry.Reference))
				{
					_cacheEntries[entry.Reference] = entry;
				}
			}
		}

		/// <summary>
		/// Evaluates whether the rule application corresponding to the specified version is contained within the cache.
		/// </summary>
		/// <param name="reference">Reference metadata for the rule application to query from the cache.</param>
		public bool Contains(RuleApplicationReference reference)
		{
			if (reference == null)
			    throw new ArgumentNullException(nameof(reference));

			using (_cacheLock.Acquire("Contains", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				return _cacheEntries.ContainsKey(reference);
			}
		}

		/// <summary>
		/// Clears all items from the cache.
		/// </summary>
		public void Clear()
		{
			// Remove takes the same lock again while it is already held here, so this relies on
			// FiniteTimeoutLockAcquisitor allowing re-entry from the same thread.
			using (_cacheLock.Acquire("Clear", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				// Remove each item from cache
				foreach (var removeItem in _cacheEntries.Values.ToArray())
					Remove(removeItem.Reference);

				// Uptime is measured from this reset.
				_startTimeUtc = DateTime.UtcNow;
			}
		}

		/// <summary>
		/// Configures the cache policy to be used by rule applications in sessions.
		/// </summary>
		/// <param name="policy">Custom cache policy.</param>
		public void ConfigureCachePolicy(IRuleApplicationCachePolicy policy)
		{
			if (policy == null)
			    throw new ArgumentNullException(nameof(policy));

		    using (_cacheLock.Acquire("ConfigureCachePolicy", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
			{
				// The cache is emptied before the policy is swapped, so no entry stays that the
				// new policy never admitted.
				Clear();
				_cachePolicy = policy;
			}
		}

		/// <summary>
		/// Gets the current count of items in the cache.
		/// </summary>
		public int Count
		{
			get
			{
				using (_cacheLock.Acquire("Count", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
				{
					return _cacheEntries.Count;
				}
			}
		}

		/// <summary>
		/// Gets the amount of time this cache instance has been running since the last cache clear.
		/// </summary>
		public TimeSpan Uptime => DateTime.UtcNow - _startTimeUtc;

	    /// <summary>
		/// Gets the current items in the cache, most-recently-used first.
		/// </summary>
		public IEnumerable<RuleApplicationReference> Items
		{
			get
			{
				using (_cacheLock.Acquire("Items", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
				{
					// A copy is returned so callers can enumerate it after the lock is released.
					return _cacheEntries.Values.OrderByDescending(cacheEntry => cacheEntry.Reference.LastCacheLookup).Select(cacheEntry => cacheEntry.Reference).ToArray();
				}
			}
		}

        /// <summary>
        /// Gets the current policy set for the rule application cache.
        /// </summary>
        internal IRuleApplicationCachePolicy CachePolicy
        {
            get
            {
                using (_cacheLock.Acquire("CachePolicy", RuntimeConfig.CompileLockAcquisitionTimeout, Guid.Empty))
                {
                    return _cachePolicy;
                }
            }
        }
    }
}
