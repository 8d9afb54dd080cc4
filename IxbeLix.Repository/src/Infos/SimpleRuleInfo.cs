/*
 * Models a single-branch conditional rule for the sequential execution model, whose children live
 * in the parent container under the "Child" group key. The nested loader adds the info, records an
 * authoring error when the condition text is blank (the info is still kept), stores any
 * version-date override and loads the active sub-rules as children. Build compiles the stored
 * condition into ConditionEval, sets the sequential rule function and builds each child.
 * GenerateTraceEvent folds a trace frame into one event set holding the condition evaluation plus
 * processed-element and error frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	class SimpleRuleInfo : LogicInfo, ISimpleRuleInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
	{
		/// <summary>
		/// Filled on first read of ChildLogicElements_ExcludingParameters and never reassigned
		/// afterwards, so children added later are not reflected in it.
		/// </summary>
		private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

		public static class LogicGroupKeys
		{
			public static string Child = "Child";
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ConditionEval);
			// Both the compiled condition and any version-date override are registered as consumed
			// by this rule.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.OverriddenVersionDateExpressions);
		}

		IEvalInfo ISimpleRuleInfo.ConditionEval
		{
			get { return this.ConditionEval; }
		}

		public string SourceConditionExpression { get; set; }
		public EvalInfo ConditionEval { get; set; }
		public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

		protected override bool SupportsTraceEvaluationDetail()
		{
			return true;
		}

		protected override string GetIconName()
		{
			// The row icon depends on the logical parent's source being a legacy decision table; a
			// parent that is not a LogicInfo yields null through ?. and gives "IfThen".
			return ((this.LogicalParentContainer as LogicInfo)?.AssociatedSourceDefInfo is LegacyDecisionTableInfo) ? "DecisionTableRow" : "IfThen";
		}

		public override bool ShowRuleValueChangeMessage
		{
			get { return this.ShowInExecutionLog; }
		}

		public override bool ShowAsElementInDetailStats
		{
			get { return this.ShowInExecutionLog; }
		}

		protected override bool IsLegacyDecisionTable => this.AssociatedSourceDefInfo is LegacyDecisionTableInfo;

        /// <summary>
        /// Row status is taken from the logical parent, so it is false whenever that parent is not
        /// a LogicInfo.
        /// </summary>
        protected override bool IsLegacyDecisionTableRow => this.LogicalParentContainer is LogicInfo legacyParent
             && ((ILogicInfo)legacyParent).IsLegacyDecisionTable;

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// Child ids are "<own id>/<child name>", e.g. "R1" and "X" give "R1/X".
			return ((IExecutableInfo)this).RightHandElementId + "/" + forChildValueInfo.Name;
		}

		bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
		{
			// The single Child group key is never part of children's full names.
			return false;
		}

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			if (this.OverriddenVersionDateExpressions != null)
			{
				yield return (new LogicDebugItem("OverriddenVersionDateExpressions", this.OverriddenVersionDateExpressions.ToString()));
			}
			if (this.ConditionEval != null)
			{
				yield return new LogicDebugItem("Condition", ConditionEval);
			}

			// Children is emitted even when the rule has no children.
			yield return new LogicDebugItem("Children", this.ChildLogic.Cast<ILogicDebugString>());
		}

		public override bool StoresExecutionResult
		{
			get { return false; }
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			return this.OverriddenVersionDateExpressions ?? base.GetVersionSelectionFormulas(engine);
		}

		public override int SetLogicIntraRingSequence(int nextSequence)
		{
			int intraSequence = base.SetLogicIntraRingSequence(nextSequence);

			// In parallel mode every child starts at the same number, their returned values are
			// discarded and the rule advances by one; e.g. base returns 5, three children all get
			// 5, and 6 is returned.
			if (ChildrenCanRunInParallel)
			{
				foreach (var childInfo in this.ChildLogic)
				{
					childInfo.SetLogicIntraRingSequence(intraSequence);
				}

				++intraSequence;
			}
			else
			{
				// Sequentially, each child starts from the value the previous child returned.
				foreach (var childInfo in this.ChildLogic)
				{
					intraSequence = childInfo.SetLogicIntraRingSequence(intraSequence);
				}
			}
			return intraSequence;
		}

		IEnumerable<ILogicInfo> ISimpleRuleInfo.ChildLogic
		{
			get { return this.ChildLogic; }
		}

		public IEnumerable<LogicInfo> ChildLogic
		{
			get
			{
				return this.ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Child);
			}
		}

		ContainerInfo ILogicalContainerInfo.ContainerInfo
		{
			get { return this.ParentContainer; }
		}

		T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
		{
			return this.ParentContainer.Values.AddNew<T>(this, logicGroupKey);
		}

		public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
		{
			// checkList stops recursive lookups from visiting this rule twice; a repeat visit
			// yields nothing.
			if (checkList.FailedToAdd(this.InfoId))
			{
				yield break;
			}

			// A named child matches when matchingName is null or equal to its name; unnamed
			// children are skipped.
			foreach (var e in this.ChildLogic)
			{
				if (!string.IsNullOrEmpty(e.Name))
				{
					if (matchingName == null || matchingName == e.Name)
					{
						yield return (new ResolvableNamePath(e, null));
					}
				}
			}

			if (!localOnly)
			{
				// Non-local lookups continue up the logical parent chain with localOnly false.
				foreach (var nameItem in this.LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
				{
					yield return (nameItem);
				}
			}
		}

		bool ILogicalContainerInfo.ChildrenCanOwnDependencies
		{
			get
			{
				return this.LogicDependencyRole.GetChildrenCanOwnDependencies();
			}
		}

		bool ISimpleRuleInfo.ChildrenCanOwnDependencies
		{
			get
			{
				return this.LogicDependencyRole.GetChildrenCanOwnDependencies();
			}
		}

		bool ILogicalContainerInfo.ChildrenCanRunInParallel
		{
			get
			{
				return this.LogicDependencyRole.GetChildrenCanRunInParallel();
			}
		}

		bool ChildrenCanRunInParallel
		{
			get
			{
				return this.LogicDependencyRole.GetChildrenCanRunInParallel();
			}
		}

		LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
		{
			get
			{
				// There is no OptimizedOwner case here, so that role, like any other unlisted
				// role, throws.
				switch (this.LogicDependencyRole)
				{
					case LogicDependencyRole.None:
						return LogicDependencyRole.None;

					case LogicDependencyRole.SequenceOwner:
					case LogicDependencyRole.SequenceChild:
						return LogicDependencyRole.SequenceChild;

					default:
						throw (new Exception("Invalid ruleset execution model"));
				}
			}
		}

		ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
		{
			get
			{
				// Children always get the Explicit execution model, whatever this rule's role is.
				return ExecutionModel.Explicit;
			}
		}

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, this.OverriddenVersionDateExpressions);
			this.ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, this, "Condition", EvalSchemaContext.NewFromSource(this), this.SourceConditionExpression);
			this.FunctionId = FunctionIds.Seq_SimpleRuleFunction;

			foreach (var childInfo in this.ChildLogic.ToList())
			{
				engine.BuildInfo(taskFrame, childInfo);
			}
		}

		public static class SimpleRuleDefLoader
		{
			public static void Load_Seq_SimpleRuleDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, SimpleRuleDef ruleDef)
			{
				// With auto-repair off, invalid or duplicate child names stop loading before any
				// info is added.
				if (!loadContext.AutoRepairElementNameProblems && !loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
				{
					return;
				}

				SimpleRuleInfo ruleInfo = loadContext.AddChildInfo<SimpleRuleInfo>(ruleDef);
				ruleInfo.SourceConditionExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(ruleDef.Condition);
				// A blank condition is recorded as an authoring error, but loading continues and
				// the info stays in place.
				if (string.IsNullOrWhiteSpace(ruleInfo.SourceConditionExpression))
				{
					loadContext.InfoLoadEngine.RecordAuthoringError(ruleDef, "Condition", AuthoringErrorMessages.Factory.ConditionIsRequired());
				}

				ruleInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, ruleDef);

				var childLoadContext = loadContext.ForChildLogicContainer(ruleInfo, SimpleRuleInfo.LogicGroupKeys.Child);
				LogicDefLoader.Load_ChildLogic(currentTaskFrame, childLoadContext, ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine));
				if (loadContext.AutoRepairElementNameProblems)
				{
					loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, ruleInfo);
				}

				ruleInfo.CheckAppendMetricInfo(loadContext.InfoLoadEngine.BuildEngine, currentTaskFrame, ruleDef);
			}
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
		{
			TraceEvent evt = null;
			var childFrames = new List<ITraceFrame>();

			foreach (var child in frame.GetNonPassthroughChildFrames())
			{
				if (child.ActivityType == TraceActivityType.EvaluateFunctionArgument && LogicInfoArgument.Condition.EqualsName(child.Name))
				{
					// For a language rule whose condition is a literal true, the frame is skipped
					// and no rule event is created from it.
					if (languageRuleDefId != Guid.Empty)
					{
						var eval = infoResolver.ResolveInfo(child.StateValueId) as LiteralBooleanEvalInfo;
						if (eval != null && eval.BooleanValue)
						{
							continue;
						}
					}

					// The condition's result is passed at creation and set again below unless
					// CreateTraceEvent made a DecisionTable event.
					evt = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.EvaluateRule, null, child.Result,
														false, languageRuleDefId, legacyDecisionTableDefId);
					evt.Timestamp = child.Timestamp;

					// Nested calculation events are yielded before this rule's event set.
					foreach (var calc in EvalInfo.GenerateNestedCalculationTraceEvents(parentEventId, child, infoResolver, languageRuleDefId))
					{
						yield return calc;
					}

					if (evt.ActivityType != TraceActivityType.DecisionTable)
					{
						evt.Result = child.Result;
						evt.AddEvaluation(TraceLiterals.Condition, child, infoResolver);
					}
				}
				else if (child.ActivityType == TraceActivityType.ProcessElement)
				{
					childFrames.Add(child);
				}
				else if (child.ActivityType == TraceActivityType.ValueSet)
				{
					// Only a value-set frame for this rule's own info, seen after the event
					// exists, marks it as having changed a value.
					if (evt != null && infoResolver.ResolveInfo(child.StateValueId).InfoId == this.InfoId)
					{
						evt.ValueChanged = child.HasValueChangedAspect();
					}
				}
				else if (child.ActivityType == TraceActivityType.Error)
				{
					childFrames.Add(child);
				}
			}

			// Exactly one set is yielded; its event is null when no condition frame produced one.
			yield return new TraceEventFrameSet(evt, childFrames);
		}

		public override bool RecordRuleValue
		{
			get { return true; }
		}

		internal static class TraceLiterals
		{
			public const string Condition = "Condition";
			public const string True = "true";
			public const string False = "false";
		}

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			get
			{
				// Built from ChildLogic, dropping null entries and rule-set parameters.
				return _cachedChildLogicElements_ExcludingParameters
					??
					(_cachedChildLogicElements_ExcludingParameters = ChildLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());
			}
		}

		IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
		{
			return this.ParentContainer.Values.GetChildElementsUnder(this);
		}
	}
}
