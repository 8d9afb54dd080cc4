/*
 * Models an if/then/else rule for the optimized execution model; its child logic lives in the
 * parent container's value collection, grouped under the "Then" or "Else" key. The nested loader
 * creates the info from a rule definition, stores the formatted condition text and any
 * version-date overrides, and loads all active sub-rules under Then. Build later compiles that
 * text into ConditionEval and builds each child, so the loader must run first. Then and Else lists
 * are re-queried from the container on every read, except the parameter-free element list, which
 * is cached on first use. GenerateTraceEvent turns a recorded trace frame into event sets for the
 * condition, the child frames and, under an exclusive rule, a nested rule that shares it.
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
	class OptimizedRuleInfo : LogicInfo, IOptimizedRuleInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
	{
		/// <summary>
		/// Filled on first read of ChildLogicElements_ExcludingParameters from ThenLogic only and
		/// never reassigned afterwards, so children added later are not reflected in it.
		/// </summary>
		private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

		/// <summary>
		/// Group keys that GetChildLogicFor, AddNewChild and ForChildLogicContainer use to tell
		/// Then children from Else children; GetRightHandElementId also compares against Else.
		/// </summary>
		public static class LogicGroupKeys
		{
			public static string Then = "Then";
			public static string Else = "Else";
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Registers the condition compiled by Build as something this rule consumes.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ConditionEval);
		}

		IEvalInfo IOptimizedRuleInfo.ConditionEval
		{
			get { return this.ConditionEval; }
		}

		IOptimizedExclusiveRuleValueInfo IOptimizedRuleInfo.UnderExclusiveRule
		{
			get { return this.UnderExclusiveRule; }
		}

		public string SourceConditionExpression { get; set; }
		public EvalInfo ConditionEval { get; set; }
		public OptimizedExclusiveRuleValueInfo UnderExclusiveRule { get; set; }
		public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

		protected override bool SupportsTraceEvaluationDetail()
		{
			return true;
		}

		protected override string GetIconName()
		{
			// IsLegacyDecisionTableRow already requires an exclusive rule, so "DecisionTableRow"
			// is used only when that exclusive rule is a legacy decision table; without an
			// exclusive rule the icon is "IfThen".
			return (this.UnderExclusiveRule == null || !this.IsLegacyDecisionTableRow) ? "IfThen" : "DecisionTableRow";
		}

		public override bool ShowRuleValueChangeMessage
		{
			get { return this.ShowInExecutionLog; }
		}

		public override bool ShowAsElementInDetailStats
		{
			get { return this.ShowInExecutionLog; }
		}

		protected override bool IsLegacyDecisionTable
		{
			get
			{
				return (this.AssociatedSourceDefInfo as LegacyDecisionTableInfo) != null;
			}
		}

		protected override bool IsLegacyDecisionTableRow
		{
			get
			{
				// Row status comes from the exclusive rule's source, not from this rule's own
				// AssociatedSourceDefInfo.
				return this.UnderExclusiveRule != null && ((ILogicInfo)UnderExclusiveRule).IsLegacyDecisionTable;
			}
		}

		string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			// Else children under an exclusive rule take their id from that rule; every other
			// child gets "<own id>/<child name>", e.g. id "R1" and child "X" give "R1/X".
			if (this.UnderExclusiveRule != null && forChildValueInfo.LogicalGroupKey == LogicGroupKeys.Else)
			{
				return ((ILogicalContainerInfo)this.UnderExclusiveRule).GetRightHandElementId(forChildValueInfo);
			}

			return ((IExecutableInfo)this).RightHandElementId + "/" + forChildValueInfo.Name;
		}

		bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
		{
			// Then and Else children always carry their group key in their full names.
			return true;
		}

		public override System.Collections.Generic.IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			if (this.OverriddenVersionDateExpressions != null)
			{
				yield return (new LogicDebugItem("OverriddenVersionDateExpressions", this.OverriddenVersionDateExpressions.ToString()));
			}
			if (this.ConditionEval != null)
			{
				yield return (new LogicDebugItem("Condition", this.ConditionEval));
			}

			// The Then item is emitted even when there are no Then children; Else appears only
			// when it has at least one child.
			yield return (new LogicDebugItem("Then", this.ThenLogic.Cast<ILogicDebugString>()));

			if (this.ElseLogic.Any())
			{
				yield return (new LogicDebugItem("Else", this.ElseLogic));
			}
		}

		public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
		{
			// An override loaded from the rule definition wins; when none was loaded, the base
			// formulas are used.
			return this.OverriddenVersionDateExpressions ?? base.GetVersionSelectionFormulas(engine);
		}

		public override int SetLogicIntraRingSequence(int nextSequence)
		{
			// Both branches number the Then children and then the Else children, each child
			// starting from the value the previous one returned; e.g. base returns 5, a Then child
			// returns 6 and an Else child returns 7, giving 7.
			int intraSequence = base.SetLogicIntraRingSequence(nextSequence);

			if (this.ChildrenCanRunInParallel)
			{
				foreach (var thenInfo in this.ThenLogic)
				{
					intraSequence = thenInfo.SetLogicIntraRingSequence(intraSequence);
				}

				foreach (var elseInfo in this.ElseLogic)
				{
					intraSequence = elseInfo.SetLogicIntraRingSequence(intraSequence);
				}
			}
			else
			{
				foreach (var thenInfo in this.ThenLogic)
				{
					intraSequence = thenInfo.SetLogicIntraRingSequence(intraSequence);
				}

				foreach (var elseInfo in this.ElseLogic)
				{
					intraSequence = elseInfo.SetLogicIntraRingSequence(intraSequence);
				}
			}
			return intraSequence;
		}

		IEnumerable<ILogicInfo> IOptimizedRuleInfo.ThenLogic
		{
			get { return this.ThenLogic; }
		}

		IEnumerable<ILogicInfo> IOptimizedRuleInfo.ElseLogic
		{
			get { return this.ElseLogic; }
		}

		public IEnumerable<LogicInfo> ThenLogic
		{
			get
			{
				return this.ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Then);
			}
		}

		public IEnumerable<LogicInfo> ElseLogic
		{
			get
			{
				return this.ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Else);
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
			// checkList stops recursive lookups through the parent chain from visiting this rule
			// twice; a repeat visit yields nothing.
			if (checkList.FailedToAdd(this.InfoId))
			{
				yield break;
			}

			// A named child matches when matchingName is null, meaning every name, or equals its
			// name; unnamed children are skipped in both groups.
			foreach (var e in this.ThenLogic)
			{
				if (!string.IsNullOrEmpty(e.Name))
				{
					if (matchingName == null || matchingName == e.Name)
					{
						yield return (new ResolvableNamePath(e, null));
					}
				}
			}

			foreach (var e in this.ElseLogic)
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
				// The search then climbs to the logical parent with localOnly false, so the whole
				// ancestor chain is searched after the local children.
				foreach (var nameItem in this.LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
				{
					yield return (nameItem);
				}
			}
		}

		public bool ChildrenCanOwnDependencies
		{
			get
			{
				return this.LogicDependencyRole.GetChildrenCanOwnDependencies();
			}
		}

		public bool ChildrenCanRunInParallel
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
				// Optimized owners keep OptimizedOwner for children, both sequence roles give
				// SequenceChild and None stays None; any other role throws.
				switch (this.LogicDependencyRole)
				{
					case LogicDependencyRole.OptimizedOwner:
						return LogicDependencyRole.OptimizedOwner;

					case LogicDependencyRole.SequenceOwner:
					case LogicDependencyRole.SequenceChild:
						return LogicDependencyRole.SequenceChild;

					case LogicDependencyRole.None:
						return LogicDependencyRole.None;

					default:
						throw (new Exception("Invalid ruleset execution model"));
				}
			}
		}

		ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
		{
			get
			{
				// Only an optimized owner passes its own execution model down; every other role
				// gives children Explicit.
				return (this.LogicDependencyRole == LogicDependencyRole.OptimizedOwner) ? this.ExecutionModel : ExecutionModel.Explicit;
			}
		}

		public override bool StoresExecutionResult
		{
			get { return false; }
		}

		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, this.OverriddenVersionDateExpressions);
			// Compiles the text stored by the loader; the result feeds AppendInfoUsages,
			// GetLogicDebugItems and tracing.
			this.ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, this, "Condition", EvalSchemaContext.NewFromSource(this), this.SourceConditionExpression);
			this.FunctionId = FunctionIds.OptimizedRuleFunction;

			// ToList snapshots each container query before the children are built.
			foreach (var thenInfo in this.ThenLogic.ToList())
			{
				engine.BuildInfo(taskFrame, thenInfo);
			}

			foreach (var elseInfo in this.ElseLogic.ToList())
			{
				engine.BuildInfo(taskFrame, elseInfo);
			}
		}

		public static class OptimizedRuleDefLoader
		{
			public static void Load_Optimized_SimpleRuleDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, SimpleRuleDef ruleDef, out OptimizedRuleInfo ruleInfo)
			{
				// With auto-repair off, invalid or duplicate child names reject the whole rule:
				// ruleInfo is returned as null and nothing is added, so callers must check for
				// null.
				if (!loadContext.AutoRepairElementNameProblems && !loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
				{
					ruleInfo = null;
					return;
				}

				ruleInfo = loadContext.AddChildInfo<OptimizedRuleInfo>(ruleDef);
				ruleInfo.SourceConditionExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(ruleDef.Condition);

				ruleInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, ruleDef);
				// Every active sub-rule goes into the Then group; this loader never adds Else
				// children.
				var thenLoadContext = loadContext.ForChildLogicContainer(ruleInfo, OptimizedRuleInfo.LogicGroupKeys.Then);
				LogicDefLoader.Load_ChildLogic(currentTaskFrame, thenLoadContext, ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine));
				if (loadContext.AutoRepairElementNameProblems)
				{
					// With auto-repair on, names are repaired after the children are loaded, in
					// place of the rejection check above.
					loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, ruleInfo);
				}

				ruleInfo.CheckAppendMetricInfo(loadContext.InfoLoadEngine.BuildEngine, currentTaskFrame, ruleDef);
			}
		}

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
		{
			TraceEvent evt = null;
			var childFrames = new List<ITraceFrame>();
			IEnumerable<TraceEventFrameSet> exclusiveRuleNestedSimpleRuleEvent = null;
			// Only non-passthrough frames are examined; frames of other activity types are
			// ignored.
			foreach (var child in frame.GetNonPassthroughChildFrames())
			{
				switch (child.ActivityType)
				{
					case TraceActivityType.EvaluateFunctionArgument:
						if (LogicInfoArgument.Condition.EqualsName(child.Name))
						{
							// For a language rule whose condition resolves to a literal true, the
							// condition frame is skipped, so no rule event is created from it.
							if (languageRuleDefId != Guid.Empty)
							{
								var eval = infoResolver.ResolveInfo(child.StateValueId) as LiteralBooleanEvalInfo;
								if (eval != null && eval.BooleanValue)
								{
									continue;
								}
							}

							// The event starts with no result; it takes the condition frame's
							// result below unless CreateTraceEvent made a DecisionTable event.
							evt = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.EvaluateRule, null, null,
																false, languageRuleDefId, legacyDecisionTableDefId);
							evt.Timestamp = child.Timestamp;

							// Nested calculation events are yielded before this rule's own event
							// set.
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
						else if (FunctionArgumentExtensions.EqualsName(LogicInfoArgument.DefaultAction, child.Name) && this.UnderExclusiveRule != null)
						{
							// Under an exclusive rule, a default-action frame with children closes
							// the current set: the event and frames gathered so far are yielded,
							// and the default action's frames become a new list with no event.
							var otherwiseChildFrames = new List<ITraceFrame>(child.GetNonPassthroughChildFrames());
							if (otherwiseChildFrames.Count > 0)
							{
								yield return new TraceEventFrameSet(evt, childFrames);
								evt = null;
								childFrames = otherwiseChildFrames;
							}
						}
						break;

					case TraceActivityType.ProcessElement:
						if (this.UnderExclusiveRule == null)
						{
							childFrames.Add(child);
						}
						else
						{
							// A processed element that is another optimized rule under the same
							// exclusive rule is traced on its own rather than as a child frame; if
							// several occur, only the last one is kept.
							OptimizedRuleInfo nestedRuleInfo = infoResolver.ResolveInfo(child.StateValueId) as OptimizedRuleInfo;
							if (nestedRuleInfo != null && (nestedRuleInfo.UnderExclusiveRule == this.UnderExclusiveRule))
							{
								exclusiveRuleNestedSimpleRuleEvent = nestedRuleInfo.GenerateTraceEvent(parentEventId, child, infoResolver, languageRuleDefId, legacyDecisionTableDefId);
							}
							else
							{
								childFrames.Add(child);
							}
						}
						break;

					case TraceActivityType.ValueSet:
						// Only a value-set frame for this rule's own info, seen after an event
						// exists, marks the event as having changed a value.
						if (evt != null && infoResolver.ResolveInfo(child.StateValueId).InfoId == this.InfoId)
						{
							evt.ValueChanged = child.HasValueChangedAspect();
						}
						break;

					case TraceActivityType.Error:
						childFrames.Add(child);
						break;
				}
			}

			var ruleCleanupEvent = new TraceEventFrameSet(evt, childFrames);

			// With no event, the set still carries the collected frames and is attached directly
			// to parentEventId.
			if (evt == null)
			{
				ruleCleanupEvent.ParentEventId = parentEventId;
			}

			yield return ruleCleanupEvent;

			// Events for the nested rule found above follow this rule's own set.
			if (exclusiveRuleNestedSimpleRuleEvent == null)
				yield break;

			foreach (var nestedEvent in exclusiveRuleNestedSimpleRuleEvent)
			{
				yield return nestedEvent;
			}

			yield break;
		}

		public static class TraceLiterals
		{
			public const string Condition = "Condition";
			public const string True = "true";
			public const string False = "false";
		}

		IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
		{
			get
			{
				// Built from ThenLogic only, dropping null entries and rule-set parameters; Else
				// children never appear here.
				return _cachedChildLogicElements_ExcludingParameters
					??
					(_cachedChildLogicElements_ExcludingParameters = ThenLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());
			}
		}

		IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
		{
			return this.ParentContainer.Values.GetChildElementsUnder(this);
		}
	}
}
