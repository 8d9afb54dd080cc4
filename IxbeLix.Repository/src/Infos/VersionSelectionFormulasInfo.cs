using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// The expressions that give the effective and created dates used to pick the active version
	/// of versioned logic and data, and whether each is used.
	/// </summary>
	internal class VersionSelectionFormulasInfo : IVersionSelectionFormulasInfo
	{
		public int InfoId { get; set; }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public string EffectiveDateExpression { get; set; }

		public string CreatedDateExpression { get; set; }

		public bool UseEffectiveDate { get; set; }

		public bool UseCreatedDate { get; set; }

		/// <summary>
		/// Created dates are only used together with effective dates.
		/// </summary>
		public VersionSelectionMode VersionSelectionMode
		{
			get
			{
				if (!UseEffectiveDate)
					return VersionSelectionMode.None;
				return UseCreatedDate ? VersionSelectionMode.UseCreatedAndEffectiveDates : VersionSelectionMode.UseEffectiveDates;
			}
		}

		public static class VersionDefLoader
		{
			/// <summary>
			/// Creates the rule application's formulas from its version date settings. Dates are used
			/// only when the rule application uses rule versions; defaultSet tells whether both
			/// expressions are still the "Today()" default.
			/// </summary>
			public static VersionSelectionFormulasInfo CreateVersionSelectionFormulas(BuildTaskFrame parentTaskFrame, InfoLoadEngine engine, RuleApplicationDef ruleAppDef, out bool defaultSet)
			{
				defaultSet = !ruleAppDef.VersionEffectiveDateFieldNameSpecified && !ruleAppDef.VersionCreatedDateFieldNameSpecified;
				return NewFormulas(engine, ruleAppDef, ruleAppDef);
			}

			/// <summary>
			/// Returns the formulas a definition overrides for its context, or null when it has no
			/// context version settings of its own. Whether each date is used still follows the rule
			/// application.
			/// </summary>
			public static VersionSelectionFormulasInfo CheckCreateContextVersionDateSettings(BuildTaskFrame currentTaskFrame, InfoLoadEngine engine, IContainsContextVersionSettings def)
			{
				if (def == null || !def.HasContextVersionSettings)
					return null;
				return NewFormulas(engine, engine.RuleAppDef.InnerRuleAppDef, def);
			}

			private static VersionSelectionFormulasInfo NewFormulas(InfoLoadEngine engine, RuleApplicationDef ruleAppDef, IContainsContextVersionSettings settings)
			{
				VersionSelectionFormulasInfo formulas = engine.NewInfo<VersionSelectionFormulasInfo>();
				formulas.UseEffectiveDate = ruleAppDef.UseRuleVersions;
				formulas.UseCreatedDate = ruleAppDef.UseRuleVersions && ruleAppDef.UseVersionCreationDates;
				formulas.EffectiveDateExpression = settings.VersionEffectiveDateFieldName;
				formulas.CreatedDateExpression = settings.VersionCreatedDateFieldName;
				return formulas;
			}
		}
	}
}
