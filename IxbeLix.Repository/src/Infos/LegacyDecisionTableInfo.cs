/*
 * Loads a legacy decision table definition as an info that becomes the load context's associated
 * source rule, then sends the table's generated rule element through the ordinary logic loader
 * under a derived context. Each context setting returns a new context through its out parameter,
 * so later calls build on the one before. A table with versions goes to the versioned-container
 * loader with LoadTransformedDefaultLogic as its callback; a table without versions is transformed
 * once inline. The info class adds only display details: a fixed icon name and no trace-evaluation
 * detail.
 */
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class LegacyDecisionTableInfo : TransformedSourceDefInfo, ILegacyDecisionTableInfo, ITransformedSourceDefInfo, IInfo, Info, IVisualDisplayInfo
	{
		public static class LegacyDecisionTableDefLoader
		{
			public static void LoadLegacyDecisionTableDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext parentLoadContext, DecisionTableDef decisionTableDef)
			{
				InfoLoadEngine engine = parentLoadContext.InfoLoadEngine;
				LegacyDecisionTableInfo legacyDecisionTableInfo = engine.NewInfo<LegacyDecisionTableInfo>();
				legacyDecisionTableInfo.FullName = decisionTableDef.GetFullName();
				engine.CreateSourceDefInfo(decisionTableDef, legacyDecisionTableInfo);
				legacyDecisionTableInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, engine, decisionTableDef);
				// The context from here on carries the association, and every later setting chains
				// on it through the out parameter.
				parentLoadContext.SetAssociatedSourceRuleInfo(legacyDecisionTableInfo, out LogicDefLoadContext overrideNameLoadContext);
				// The table's own name is applied only when no one-time name override exists yet,
				// so an override set by the caller is kept.
				if (overrideNameLoadContext.OneTimeNameOverride == null)
				{
					overrideNameLoadContext.SetOneTimeNameOverride(decisionTableDef.Name, out overrideNameLoadContext);
				}
				// Logic generated from the table is hidden from authors.
				overrideNameLoadContext.Set_IsVisibleToAuthor(value: false, out overrideNameLoadContext);
				// A null and an empty version list both take the unversioned branch.
				if (decisionTableDef.Versions != null && decisionTableDef.Versions.Any())
				{
					LogicVersionSetInfo.VersionedLogicContainerDefLoader.LoadVersionedLogicContainerDef(currentTaskFrame, overrideNameLoadContext, decisionTableDef, LoadTransformedDefaultLogic);
				}
				else
				{
					RuleElementDef ruleElementDef = decisionTableDef.GenerateCompilerDefinition();
					overrideNameLoadContext.SetAutoRepairElementNameProblems(value: true, out overrideNameLoadContext);
					LogicDefLoader.LoadLogicElement(currentTaskFrame, overrideNameLoadContext, ruleElementDef);
				}
			}

			/// <summary>
			/// Per-version callback; unlike the unversioned branch, it wraps the transformation in
			/// its own named task frame.
			/// </summary>
			private static void LoadTransformedDefaultLogic(BuildTaskFrame taskFrame, LogicDefLoadContext context, DecisionTableDef def)
			{
				RuleElementDef ruleElementDef;
				using (taskFrame.BeginFrame("Transform Decision Table"))
				{
					ruleElementDef = def.GenerateCompilerDefinition();
				}
				context.SetAutoRepairElementNameProblems(value: true, out context);
				LogicDefLoader.LoadLogicElement(taskFrame, context, ruleElementDef);
			}
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		bool IVisualDisplayInfo.SupportsTraceEvaluationDetail => false;

		protected override string GetVisualIconName()
		{
			return "DecisionTable";
		}

		/// <summary>
		/// Returns the wrapped rule element as it is, with no transformation.
		/// </summary>
		public static RuleElementDef TransformLanguageToRuntimeDef(LanguageRuleDef ruleElementDef)
		{
			return ruleElementDef.RuleElement;
		}
	}
}
