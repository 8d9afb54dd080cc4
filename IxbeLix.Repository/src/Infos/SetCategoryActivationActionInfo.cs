/*
 * Models a rule action that activates or deactivates a category named by text. The two loader
 * methods differ only in the value they give SetIsActiveToValue. Build resolves the name into a
 * CategoryInfo, recording an authoring error when the name is blank or unknown. SetIsActiveToValue
 * then picks the icon and decides which of ActivatedCategory and DeactivatedCategory returns the
 * target, and with that the usage kind that is recorded. The trace event is always created as an
 * activation, and the IsActive detail callback corrects it afterwards.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class SetCategoryActivationActionInfo : ActionInfo, ISetCategoryActivationActionInfo
	{
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.TargetCategory, EvaluationDetailType.Attribute , TraceLiterals.TargetCategory),
			new EvaluationDetailConfig(LogicInfoArgument.IsActive, EvaluationDetailType.Attribute, TraceLiterals.IsActive, (parentTraceEvent, childFrame) => {
				parentTraceEvent.ActivityType = childFrame.Result == "true" ? Runtime.Tracing.Frames.TraceActivityType.ActivateCategoryAction : Runtime.Tracing.Frames.TraceActivityType.DeactivateCategoryAction;
			})
		};

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// At least one of the two properties is null, because both split TargetCategoryInfo by
			// SetIsActiveToValue. For example, with true the category is recorded as activated and
			// DeactivatedCategory passes null.
			infoUsageTable.AddUsage(this, InfoUsageType.Activates, ActivatedCategory);
			infoUsageTable.AddUsage(this, InfoUsageType.Deactivates, DeactivatedCategory);
		}

		ICategoryInfo ISetCategoryActivationActionInfo.TargetCategoryInfo { get { return TargetCategoryInfo; } }

		public bool SetIsActiveToValue { get; set; }
		public string TargetCategoryName { get; set; }
		public CategoryInfo TargetCategoryInfo { get; set; }

		protected override string GetIconName()
		{
			return SetIsActiveToValue ? @"ActivateRuleSetByCategory" : @"DeactivateRuleSetByCategory";
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			yield return new LogicDebugItem("SetIsActiveToValue", SetIsActiveToValue);
			yield return new LogicDebugItem("TargetCategoryName", TargetCategoryName);
		}

		protected override void Build(Builders.BuildEngine engine, Builders.BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			DataType = engine.DataTypes.Boolean;
			FunctionId = FunctionIds.SetCategoryActivationActionFunction;
			// A null or empty name records an error and returns, so TargetCategoryInfo is not
			// assigned by this build.
			if (string.IsNullOrEmpty(TargetCategoryName))
			{
				engine.RecordAuthoringError(this, "TargetCategory", new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank("TargetCategory")));
				return;
			}
			// A name that is not in the rule application's category list returns null here and is
			// recorded as an authoring error.
			var category = engine.RuleAppInfo.GetCategory(TargetCategoryName);
			if (category == null)
			{
				engine.RecordAuthoringError(this, "TargetCategory", new BuildException(AuthoringErrorMessages.Factory.CategoryNameNotFoundInCategoryList(TargetCategoryName)));
				return;
			}
			TargetCategoryInfo = category;
		}

		/// <summary>
		/// Returns TargetCategoryInfo only when the action activates; DeactivatedCategory below is
		/// the mirror case.
		/// </summary>
		public CategoryInfo ActivatedCategory{ get { return SetIsActiveToValue ? TargetCategoryInfo : null; }}
		public CategoryInfo DeactivatedCategory { get { return !SetIsActiveToValue ? TargetCategoryInfo : null; } }

		public override IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateTraceEvent(int parentEventId, Runtime.Tracing.Frames.ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
				infoResolver.CreateTraceEvent(parentEventId, frame, Runtime.Tracing.Frames.TraceActivityType.ActivateCategoryAction, null, frame.Value, false, languageRuleDefId, legacyDecisionTableDefId),
				frame, infoResolver, languageRuleDefId, false, true,
				EvaluationDetailConfigs
			);
		}

		#region Nested Types

		internal class CategoryActivationActionDefLoader
		{
			public static void LoadActivateCategoryActionDef(Loaders.LogicDefLoadContext loadContext, RuleElements.ActivateCategoryActionDef actionDef)
			{
				// The name check runs first and the optimization check second. If either fails, no
				// info is added.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_IsValidElementName(actionDef.Name, false, actionDef, "ActivateCategory"))
					return;

				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				var info = loadContext.AddChildInfo<SetCategoryActivationActionInfo>(actionDef);
				// FunctionId is set here at load and set again in Build.
				info.FunctionId = FunctionIds.SetCategoryActivationActionFunction;
				info.TargetCategoryName = actionDef.Target;
				info.SetIsActiveToValue = true;
			}

			public static void LoadDeactivateCategoryActionDef(Loaders.LogicDefLoadContext loadContext, RuleElements.DeactivateCategoryActionDef actionDef)
			{
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_IsValidElementName(actionDef.Name, false, actionDef, "ActivateCategory"))
					return;

				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				var info = loadContext.AddChildInfo<SetCategoryActivationActionInfo>(actionDef);
				info.FunctionId = FunctionIds.SetCategoryActivationActionFunction;
				info.TargetCategoryName = actionDef.Target;
				info.SetIsActiveToValue = false;
			}
		}

		private static class TraceLiterals
		{
			public const string TargetCategory = "Target Category";
			public const string IsActive = "Is Active";
		}

		#endregion
	}
}
