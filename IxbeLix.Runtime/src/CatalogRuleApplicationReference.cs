/*
 * Identifies one rule application in a remote catalog by URI, by name or id, and by label,
 * revision or latest, and gives the runtime base class its definition on request. Every public
 * constructor chains into the private one, which checks the URI and fills in defaults. The runtime
 * first asks CanCheckSourceHasChanged, then calls SourceHasChanges(stats) to compare the
 * remembered id and revision with the catalog, and calls GetRuleApplicationDef(stats) to download
 * through CatalogRuleApplicationManager. The only state these steps share is the _metadata
 * snapshot. Each of them replaces it whole and never edits it in place.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Points to a rule application in the catalog. It resolves the application by name or id and
	/// by label, revision or latest, and tracks when it was last refreshed.
	/// </summary>
	[Serializable]
	public sealed class CatalogRuleApplicationReference : RuleApplicationReference
	{
		/// <summary>
		/// Set only in the constructor, after the checks there have passed. Equals, GetHashCode and
		/// Id read it, and the connection factory uses it as the catalog address.
		/// </summary>
		public Uri CatalogUri { get; }
		private readonly CatalogRuleApplicationDescriptor _descriptor;
		/// <summary>
		/// The constructor's fallback means this is a default version (latest) whenever the caller
		/// passed none.
		/// </summary>
		private readonly CatalogRuleApplicationVersion _version;
		/// <summary>
		/// Holds the refresh interval that CanCheckSourceHasChanged compares against. The
		/// RefreshSettings setter, SetRefresh and the merge from a matching new reference can each
		/// replace it.
		/// </summary>
		private CatalogRefreshSettings _refreshSettings;
		/// <summary>
		/// Can become null through the public setter. Equals and GetHashCode then leave credentials
		/// out of the comparison.
		/// </summary>
		private CatalogCredentials _credentials;
		/// <summary>
		/// Read again on each catalog call, both for the connection and for the timeout shown in a
		/// connection-failure message. A change therefore applies from the next call onward.
		/// </summary>
		private TimeSpan _connectionTimeout;
		/// <summary>
		/// Holds the last refresh time and the catalog id and revision last seen. It is replaced as
		/// one object, so readers never see a mix of old and new fields.
		/// </summary>
		private CatalogRuleApplicationMetadata _metadata;
		/// <summary>
		/// Read as a TimeSpan string, this is one minute.
		/// </summary>
		internal const string DefaultConnectionTimeout = "00:01:00";
		internal const bool DefaultEnableCatalogBackgroundCompilation = false;

		/// <summary>
		/// Every public overload lands here. A null version means the latest revision, null
		/// credentials become defaults, and a null enableBackgroundCompilation means the runtime
		/// configuration decides.
		/// </summary>
		private CatalogRuleApplicationReference(string catalogUri, CatalogRuleApplicationDescriptor descriptor, CatalogRuleApplicationVersion version, CatalogCredentials credentials, bool? enableBackgroundCompilation)
		{
			Uri u;
			// Only an absolute, non-file, non-UNC URI is accepted. Anything else fails here, in
			// the constructor, rather than at connect time.
			if(!Uri.TryCreate(catalogUri, UriKind.Absolute, out u) || !u.IsAbsoluteUri || u.IsFile || u.IsUnc)
			{
				throw IntegrationExceptionFactory.SDKMustSpecifyValidCatalogURIToConnectToTheCatalog();
			}
			CatalogUri = u;
			_descriptor = descriptor;
			// A null version means the latest revision, and null credentials become a default
			// CatalogCredentials.
			_version = version ?? new CatalogRuleApplicationVersion();
			_refreshSettings = CatalogRefreshSettings.Default;
			_credentials = credentials ?? new CatalogCredentials();
			// The timeout always comes from runtime configuration, because none of the
			// constructors accepts one. Callers change it afterwards through ConnectionTimeout.
			_connectionTimeout = RuntimeConfig.CatalogConnectionTimeout;
			// MinValue makes the first refresh-interval check report expired. Guid.Empty with
			// revision 0 will not match any catalog result that has a real id.
			_metadata = new CatalogRuleApplicationMetadata(DateTime.MinValue, Guid.Empty, 0);
			// An explicit true or false from an overload wins. For example, passing false turns
			// background compilation off even when RuntimeConfig has it enabled.
			EnableBackgroundCompilation = enableBackgroundCompilation ?? RuntimeConfig.EnableBackgroundCompilation;
		}

		/// <summary>
		/// Runs before every definition fetch, because Credentials has a public setter that accepts
		/// null.
		/// </summary>
		internal void Validate()
		{
			// The checks run in a fixed order: descriptor, version, credentials, then refresh
			// settings. The first one that fails supplies the exception, and the later ones do not
			// run.
			if(RuleApplicationDescriptor == null)
			{
				throw IntegrationExceptionFactory.SDKMustSpecifyRuleApplicationDescriptorByNameOrID();
			}
			RuleApplicationDescriptor.Validate();

			if(RuleApplicationVersion == null)
			{
				throw IntegrationExceptionFactory.SDKMustSpecifyRuleApplicationVersionByX();
			}
			RuleApplicationVersion.Validate();

			if(Credentials == null)
			{
				throw IntegrationExceptionFactory.SDKMustSpecifyCredentialsToConnectToTheCatalog();
			}
			Credentials.Validate();

			if(RefreshSettings == null)
			{
				throw IntegrationExceptionFactory.SDKMustSpecifyRefreshSettingsToConnectToTheCatalog();
			}
		}

		/// <summary>
		/// The name-based overloads differ only in which of label, revision and credentials they
		/// supply. Whatever they leave out is defaulted by the private constructor.
		/// </summary>
		public CatalogRuleApplicationReference(string catalogUri, string name)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), null, null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), null, null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string label)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(label), null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string label, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(label), null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, int revision)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(revision), null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, int revision, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(revision), null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), null, new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), null, new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password, string label)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(label), new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password, string label, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(label), new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password, int revision)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(revision), new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, string name, string username, string password, int revision, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(name), new CatalogRuleApplicationVersion(revision), new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		/// <summary>
		/// These overloads mirror the name-based ones but identify the application by id. When a
		/// descriptor has an id, the manager looks it up by id rather than by name.
		/// </summary>
		public CatalogRuleApplicationReference(string catalogUri, Guid id)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), null, null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), null, null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string label)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(label), null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string label, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(label), null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, int revision)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(revision), null, null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, int revision, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(revision), null, enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), null, new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), null, new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password, string label)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(label), new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password, string label, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(label), new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password, int revision)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(revision), new CatalogCredentials(username, password), null)
		{
		}

		public CatalogRuleApplicationReference(string catalogUri, Guid id, string username, string password, int revision, bool enableBackgroundCompilation)
			: this(catalogUri, new CatalogRuleApplicationDescriptor(id), new CatalogRuleApplicationVersion(revision), new CatalogCredentials(username, password), enableBackgroundCompilation)
		{
		}

		public CatalogRuleApplicationDescriptor RuleApplicationDescriptor
		{
			get { return _descriptor; }
		}

		public CatalogRuleApplicationVersion RuleApplicationVersion
		{
			get { return _version; }
		}

		public CatalogRefreshSettings RefreshSettings
		{
			get { return _refreshSettings; }
			// A null value is rejected here. The refresh check in CanCheckSourceHasChanged depends
			// on a non-null value.
			set
			{
				if(value == null)
				{
					throw IntegrationExceptionFactory.CatalogRefreshSettingsMayNotBeNull();
				}
				_refreshSettings = value;
			}
		}

		public CatalogCredentials Credentials
		{
			get { return _credentials; }
			// This setter accepts null without complaint. The null is only caught by Validate when
			// a definition is next fetched.
			set { _credentials = value; }
		}

		public TimeSpan ConnectionTimeout
		{
			get { return _connectionTimeout; }
			set { _connectionTimeout = value; }
		}

		public void SetRefresh(TimeSpan refreshInterval)
		{
			// This replaces the settings but leaves _metadata as it is. The new interval is
			// therefore measured from the last refresh, unlike the merge path, which restarts the
			// clock.
			_refreshSettings = new CatalogRefreshSettings(refreshInterval);
		}

		public override IxbeLix.Repository.RuleApplicationDef GetRuleApplicationDef()
		{
			Validate();
			// The public entry point builds fresh statistics with an empty session id and the
			// shared high-resolution timer. It then runs the same download path as the runtime,
			// including the metadata update.
			var stats = new CompileStatistics(Guid.Empty, HighResolutionTimer.Instance);
			return GetRuleApplicationDef(stats);
		}

		public override bool Equals(RuleApplicationReference other)
		{
			// Any other reference type, or null, compares unequal.
			var catalogRuleApp = other as CatalogRuleApplicationReference;
			if (catalogRuleApp == null)
			{
				return false;
			}

			// The URI comparison ignores case. GetHashCode upper-cases the URI to match.
			var result = string.Compare(catalogRuleApp.CatalogUri.ToString(), CatalogUri.ToString(), StringComparison.CurrentCultureIgnoreCase) == 0;
			// A part is compared only when this instance's value is non-null. If this side has a
			// value and the other side's is null, the result is false at once.
			if(RuleApplicationDescriptor != null)
			{
				if(catalogRuleApp.RuleApplicationDescriptor == null)
				{
					return false;
				}
				result &= RuleApplicationDescriptor.Equals(catalogRuleApp.RuleApplicationDescriptor);
			}
			if(RuleApplicationVersion != null)
			{
				if(catalogRuleApp.RuleApplicationVersion == null)
				{
					return false;
				}
				result &= RuleApplicationVersion.Equals(catalogRuleApp.RuleApplicationVersion);
			}
			if(Credentials != null)
			{
				if(catalogRuleApp.Credentials == null)
				{
					return false;
				}
				// Credentials take part here, so two references that differ only in user name or
				// password are unequal even though their Id strings match.
				result &= Credentials.Equals(catalogRuleApp.Credentials);
			}
			return result;
		}

		public override bool Equals(object obj)
		{
			// A null obj, or an object of another type, fails the pattern and gives false.
			if(!(obj is CatalogRuleApplicationReference other))
			{
				return false;
			}
			return Equals(other);
		}

		public override int GetHashCode()
		{
			// A persistable hash is used so the value does not depend on the process.
			var fingerprint = HashCodeUtility.GetPersistableHashCode(CatalogUri.ToString().ToUpper());
			if(RuleApplicationDescriptor != null)
			{
				// Parts are folded in the order descriptor, version, credentials, the same order
				// Equals uses. Null parts are skipped, so equal objects produce equal hashes.
				fingerprint = HashCodeUtility.CombinePersistableHashCode(fingerprint, RuleApplicationDescriptor.GetHashCode());
			}
			if(RuleApplicationVersion != null)
			{
				fingerprint = HashCodeUtility.CombinePersistableHashCode(fingerprint, RuleApplicationVersion.GetHashCode());
			}
			if(Credentials != null)
			{
				fingerprint = HashCodeUtility.CombinePersistableHashCode(fingerprint, Credentials.GetHashCode());
			}
			return fingerprint;
		}

		public override string Id
		{
			get
			{
				// The Id is built from the URI, descriptor and version. Credentials are not part
				// of it.
				var builder = new StringBuilder(256).Append("URI=").Append(CatalogUri).Append(';');
				// The descriptor and version go in through their string forms, each followed by a
				// semicolon. Any part that is null is left out.
				if(RuleApplicationDescriptor != null)
				{
					builder.Append(RuleApplicationDescriptor).Append(';');
				}
				if(RuleApplicationVersion != null)
				{
					builder.Append(RuleApplicationVersion).Append(';');
				}
				return builder.ToString();
			}
		}

		/// <summary>
		/// When a new reference matches a cached entry, only its refresh interval and connection
		/// timeout are copied over.
		/// </summary>
		protected override void MergeNewReferenceBehaviorsWithCachedEntry(RuleApplicationReference newReference)
		{
			// Nothing is merged unless the new reference is a catalog reference and both sides
			// have refresh settings.
			if(!(newReference is CatalogRuleApplicationReference ruleApp) || ruleApp.RefreshSettings == null || RefreshSettings == null)
			{
				return;
			}

			// If the intervals are equal, the timestamp is left alone, so a matching new reference
			// does not postpone the next check.
			if(ruleApp.RefreshSettings.RefreshInterval != RefreshSettings.RefreshInterval)
			{
				RefreshSettings = new CatalogRefreshSettings(ruleApp.RefreshSettings.RefreshInterval);
				// A changed interval restarts the refresh clock from now and keeps the last known
				// id and revision. Without this, the next check would be measured against the old
				// timestamp.
				_metadata = new CatalogRuleApplicationMetadata(CatalogRuleApplicationManager.RefreshIntervalTimer.GetUtcNow(), _metadata);
			}

			if(ruleApp.ConnectionTimeout != ConnectionTimeout)
			{
				// The new timeout is adopted whenever it differs. It applies to the next
				// connection that is created.
				ConnectionTimeout = ruleApp.ConnectionTimeout;
			}
		}

		internal override bool SourceHasChanges(CompileStatistics stats)
		{
			// Reads the snapshot once, so the id and revision come from the same instance even if
			// another thread replaces _metadata.
			var metadata = _metadata;
			var rad = metadata.LatestRuleAppId;
			var revision = metadata.LatestRuleAppPublicRevision;
			// The manager overwrites rad and revision with the catalog's current values, and the
			// return value says whether either differed from the snapshot.
			var changed = CatalogRuleApplicationManager.Instance.RuleApplicationVersionChangedInCatalog(this, ref rad, ref revision, stats);
			// The refresh time is stamped only when the check succeeds. If the check throws, the
			// old metadata stays and the next call checks again.
			_metadata = new CatalogRuleApplicationMetadata(CatalogRuleApplicationManager.RefreshIntervalTimer.GetUtcNow(), rad, revision);
			return changed;
		}

		protected override bool SourceHasChanges()
		{
			// This overload never reports a change. Catalog change detection goes only through the
			// overload that takes statistics.
			return false;
		}

		internal override bool IsExternalType
		{
			get { return false; }
		}

		/// <summary>
		/// True once the refresh interval has elapsed since the last successful check or download.
		/// </summary>
		protected override bool CanCheckSourceHasChanged
		{
			get
			{
				if(RefreshSettings == null)
				{
					throw IntegrationExceptionFactory.SDKRefreshSettingsMustBeSetToCheckIfCatalogRuleApplicationIsValid();
				}
				// For example, with a five-minute interval and a last refresh at 10:00, a check at
				// 10:04 returns false and a check at 10:05 returns true.
				return CatalogRuleApplicationManager.Instance.RuleApplicationDefRefreshIntervalExpired(RefreshSettings, _metadata.LastRefreshUtc);
			}
		}

		internal override IxbeLix.Repository.RuleApplicationDef GetRuleApplicationDef(CompileStatistics stats)
		{
			Validate();
			// If the download throws a catalog exception or a connection failure, the line below
			// is never reached and the previous metadata stays in place.
			var def = CatalogRuleApplicationManager.Instance.GetRuleApplicationDefFromCatalog(this, stats);
			// Records the downloaded definition's own id and revision. Later checks then compare
			// against what was actually loaded.
			_metadata = new CatalogRuleApplicationMetadata(CatalogRuleApplicationManager.RefreshIntervalTimer.GetUtcNow(), def.Guid, def.PublicRevision);
			return def;
		}
	}
}
