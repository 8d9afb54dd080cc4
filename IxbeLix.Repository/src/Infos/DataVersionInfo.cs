/*
 * Models data that can exist in several dated versions. A VersionableDataInfo owns a versions
 * collection, built in Initialize once the provider is set, and a separate DefaultVersion; each
 * DataVersionInfo carries effective and created dates used to pick a version for a requested date.
 * The collection caches a read-only view, and on every change it drops the cache and marks the
 * parent as having members.
 */
using System;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	abstract class DataVersionInfo : DataInfo, IDataVersionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}


		public bool IsDefaultVersion { get; set; }

		public DateTime CreatedAsOfDate { get; set; }

		public DateTime EffectiveAsOfDate { get; set; }

		public string VersionName { get; set; }

		public int CacheTimeout { get; set; }

		public override bool RequiresVersionDatesToResolve
		{
			get { return true; }
		}
		
		public virtual string DataSourceName
		{
			get { return Name; }
		}
	}

	class ReadOnlyVersionableDataInfoVersionsCollection : ReadOnlyInfoCollection<IDataVersionInfo>, IVersionableDataInfoVersionsCollection
	{
		internal ReadOnlyVersionableDataInfoVersionsCollection(System.Collections.Generic.List<IDataVersionInfo> inner) : base(inner) { }
	}

	class VersionableDataInfoVersionsCollection : InfoCollection<DataVersionInfo, IDataVersionInfo>
	{
		private ReadOnlyVersionableDataInfoVersionsCollection _readOnlyCopy;

		public VersionableDataInfoVersionsCollection(VersionableDataInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			VersionableDataInfo = parentInfo;
		}

		public VersionableDataInfo VersionableDataInfo { get; private set; }

		public ReadOnlyVersionableDataInfoVersionsCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyVersionableDataInfoVersionsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}

		/// <summary>
		/// Any change, including one that leaves the collection empty, sets the flag to true, which
		/// makes the parent report RequiresVersionDatesToResolve.
		/// </summary>
		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			VersionableDataInfo.Versions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	abstract class VersionableDataInfo : DataInfo, IVersionableDataInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
			// Built here rather than in a constructor because the collection's base takes
			// parentInfo.Provider, which is set just before Initialize runs.
			_versions = new VersionableDataInfoVersionsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		VersionableDataInfoVersionsCollection _versions;
		public VersionableDataInfoVersionsCollection Versions
		{
			get { return _versions; }
		}

		public bool Versions_HasMembers { get; set; }

		public DataVersionInfo DefaultVersion { get; set; }
		

		public override bool RequiresVersionDatesToResolve
		{
			get { return Versions_HasMembers; }
		}

		/// <summary>
		/// Fills version metadata from a definition, or marks the info as the default when
		/// versionDef is null. The name counts existing versions, so this must run before
		/// versionInfo is added: for Rate with two versions present it becomes Rate.v3, and the
		/// default becomes Rate.Default.
		/// </summary>
		protected static void Populate_VersionCriteria(Builders.InfoLoadEngine engine, VersionableDataInfo containingDataInfo, DataVersionInfo versionInfo, RuleVersion versionDef)
		{
			if (versionDef != null)
			{
				versionInfo.IsDefaultVersion = false;
				versionInfo.EffectiveAsOfDate = versionDef.EffectiveDate;
				versionInfo.CreatedAsOfDate = versionDef.CreatedAsOfDate;
				versionInfo.VersionName = versionDef.Name;
				versionInfo.Name = string.Format("{0}.v{1}", containingDataInfo.Name, containingDataInfo.Versions.Count + 1);
			}
			else
			{
				versionInfo.IsDefaultVersion = true;
				versionInfo.VersionName = "(default)";
				versionInfo.Name = string.Format("{0}.Default", containingDataInfo.Name);
			}

		}

		/// <summary>
		/// Without an effective date the default wins; the creation date filter applies only when
		/// supplied.
		/// </summary>
		IDataVersionInfo IVersionableDataInfo.GetMatchingVersion(DateTime? effectiveDate, DateTime? creationDate)
		{
			if (!effectiveDate.HasValue)
				return DefaultVersion;
			if (creationDate.HasValue)
				return GetBestMatchingVersion(DefaultVersion, Versions, effectiveDate.Value, creationDate.Value);
			return GetBestMatchingVersion(DefaultVersion, Versions, effectiveDate.Value);
		}

		/// <summary>
		/// A null name selects the default; otherwise the first exact VersionName match, or null.
		/// </summary>
		public IDataVersionInfo GetMatchingVersion(string versionName)
		{
			if (versionName == null)
				return DefaultVersion;
			return Versions.FirstOrDefault(version => version.VersionName == versionName);
		}

		/// <summary>
		/// Keeps versions effective and created on or before the given dates, takes the latest
		/// effective date, then the latest creation date, else the default. Versions effective on
		/// days 10 and 20, asked for day 15, yield day 10.
		/// </summary>
		protected static DataVersionInfo GetBestMatchingVersion(DataVersionInfo defaultVersion, System.Collections.Generic.IEnumerable<DataVersionInfo> versionList, DateTime effectiveDate, DateTime creationDate)
		{
			return versionList
						.Where(version => version.EffectiveAsOfDate <= effectiveDate && version.CreatedAsOfDate <= creationDate)
						.OrderByDescending(version => version.EffectiveAsOfDate)
						.ThenByDescending(version => version.CreatedAsOfDate)
						.FirstOrDefault() ?? defaultVersion;
		}

		protected static DataVersionInfo GetBestMatchingVersion(DataVersionInfo defaultVersion, System.Collections.Generic.IEnumerable<DataVersionInfo> versionList, DateTime effectiveDate)
		{
			return versionList
						.Where(version => version.EffectiveAsOfDate <= effectiveDate)
						.OrderByDescending(version => version.EffectiveAsOfDate)
						.FirstOrDefault() ?? defaultVersion;
		}
	}
}
