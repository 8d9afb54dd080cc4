/*
 * Holds one supplemental version's index, name and as-of dates, gets its info provider through
 * IRequiresInfoProvider, and renders itself as Version(...) text inside version index expressions.
 */
using System;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Provides information about a supplemental version within a <see cref="GetVersionIndexEvalInfo"/>
	/// </summary>
	internal class VersionDateInfo : IRequiresInfoProvider, IInfo, IVersionInfo
	{
		protected IRuleAppInfoProvider _provider;

		protected virtual void Initialize()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			// The provider is stored before Initialize runs, so overrides can already use it.
			_provider = provider;
			Initialize();
		}

		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		public int InfoId { get; set; }

		#region IVersionInfo Members

		public DateTime CreatedAsOfDate { get; set; }
		public DateTime EffectiveAsOfDate { get; set; }
		public int VersionIndex { get; set; }

		public string VersionName { get; set; }

		#endregion

		public override string ToString()
		{
			// DateTime.MinValue means no created date; with index 2, the text is
			// Version(#effective#,#created#,2) when a created date is set and
			// Version(#effective#,2) when it is not, with dates formatted as yyyy-MM-dd.
			if (CreatedAsOfDate != DateTime.MinValue)
				return string.Format(
							 "Version(#{0}#,#{1}#,{2})",
							 this.EffectiveAsOfDate.ToString("yyyy-MM-dd"),
							 this.CreatedAsOfDate.ToString("yyyy-MM-dd"),
							 this.VersionIndex);
			return string.Format("Version(#{0}#,{1})", 
                this.EffectiveAsOfDate.ToString("yyyy-MM-dd"), 
                this.VersionIndex);
		}

		public static VersionDateInfo Build(BuildEngine engine, int versionIndex, DateTime effectiveDate)
		{
			// Instances come from the provider's NewInfo; this overload never sets
			// CreatedAsOfDate.
			VersionDateInfo result = engine.InfoProvider.NewInfo<VersionDateInfo>();

			result.VersionIndex = versionIndex;

			result.EffectiveAsOfDate = effectiveDate;

			return result;
		}

		public static VersionDateInfo Build(BuildEngine engine, int versionIndex, DateTime effectiveDate, DateTime createdDate)
		{
			VersionDateInfo result = Build(engine, versionIndex, effectiveDate);
			result.CreatedAsOfDate = createdDate;

			return result;
		}
	}
}
