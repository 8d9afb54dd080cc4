/*
 * Models an exclusive rule, an if/else-if chain. Its condition children and its optional otherwise
 * child are not kept in fields: they live in the parent container's values under the "Conditions"
 * and "Otherwise" group keys. The nested loader works in order: it validates the definition's
 * child collections, creates the rule info, attaches any version-date override, and then loads the
 * conditions and the otherwise branch, each in its own child load context. Build checks the
 * version formulas, assigns the exclusive-rule function id, and builds the conditions and then the
 * otherwise branch. Tracing replays recorded child frames and stops once a branch has been chosen.
 */
namespace IxbeLix.Repository.Infos
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IxbeLix.Repository.Infos.Loaders;
    using IxbeLix.Runtime.Tracing.Events;
    using IxbeLix.Runtime.Tracing.Frames;

    internal class ExclusiveRuleInfo : LogicInfo, IExclusiveRuleInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        /// <summary>
        /// The loader writes children under these keys through ForChildLogicContainer, and
        /// Conditions and OtherwiseLogic read them back through GetChildLogicFor, so both sides
        /// must use the same strings.
        /// </summary>
        public static class LogicGroupKeys
        {
            public static string Conditions = "Conditions";
            public static string Otherwise = "Otherwise";
        }
        
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // On top of the usages the base class records, this registers the rule's own
            // version-date formula override as something the rule consumes.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OverriddenVersionDateExpressions);
        }

        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        protected override string GetIconName()
        {
            // A rule built from a legacy decision table shows its source definition's tree icon;
            // any other rule shows "IfThenElse".
            return IsLegacyDecisionTable ? ((IVisualDisplayInfo) AssociatedSourceDefInfo).TreeIconName : "IfThenElse";
        }

        public override bool ShowAsElementInDetailStats => ShowInExecutionLog;

        protected override bool IsLegacyDecisionTable => AssociatedSourceDefInfo is LegacyDecisionTableInfo;

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            // The id is the rule's right-hand id joined to the child's name with a slash; for
            // example, "R1" and a child named "C2" give "R1/C2".
            return ((IExecutableInfo) this).RightHandElementId + "/" + forChildValueInfo.Name;
        }

        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false; // Ignore group key when calculating the ChildrenFullName of conditions/otherwise-logic.
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // The override only appears as a debug item when one was loaded.
            if (OverriddenVersionDateExpressions != null)
            {
                yield return new LogicDebugItem("OverriddenVersionDateExpressions", OverriddenVersionDateExpressions.ToString());
            }
            yield return new LogicDebugItem("Conditions", Conditions.Cast<ILogicDebugString>());
            yield return new LogicDebugItem("Otherwise", OtherwiseLogic);
        }

        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(Builders.BuildEngine engine)
        {
            // An override set at load time takes precedence over the inherited version selection
            // formulas.
            return OverriddenVersionDateExpressions ?? base.GetVersionSelectionFormulas(engine);
        }

        /// <summary>
        /// The method returns the next free sequence number after this rule and all of its
        /// children, so callers can chain it across siblings.
        /// </summary>
        public override int SetLogicIntraRingSequence(int nextSequence)
        {
            int nextNextSequence = base.SetLogicIntraRingSequence(nextSequence);

            // In parallel mode, every condition and the otherwise branch start at the same number,
            // and together they consume exactly one. For example, if the base returns 5, every
            // child starts at 5 and the method returns 6.
            if (ChildrenCanRunInParallel)
            {
                foreach (ExclusiveRuleConditionInfo conditionInfo in Conditions)
                {
                    conditionInfo.SetLogicIntraRingSequence(nextNextSequence);
                }
                OtherwiseLogic?.SetLogicIntraRingSequence(nextNextSequence);
                nextNextSequence++;
            }
            else
            {
                // Sequential: each condition consumes sequence numbers in order. The fallback
                // starts at the value after the last condition, and the numbers it takes are
                // added to the result.
                foreach (ExclusiveRuleConditionInfo conditionInfo in Conditions)
                {
                    // Each condition returns the next free number, and that number becomes the
                    // start for the following condition.
                    nextNextSequence = conditionInfo.SetLogicIntraRingSequence(nextNextSequence);
                }
                // When there is no otherwise branch, the number reached after the last condition
                // is returned unchanged.
                nextNextSequence = OtherwiseLogic?.SetLogicIntraRingSequence(nextNextSequence) ?? nextNextSequence;
            }
            return nextNextSequence;
        }

        IEnumerable<IExclusiveRuleConditionInfo> IExclusiveRuleInfo.Conditions => Conditions;

        IExclusiveRuleOtherwiseInfo IExclusiveRuleInfo.OtherwiseLogic => OtherwiseLogic;

        /// <summary>
        /// This is re-queried from the parent container on every access, so children added later
        /// are included.
        /// </summary>
        public IEnumerable<ExclusiveRuleConditionInfo> Conditions => 
            ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Conditions).Cast<ExclusiveRuleConditionInfo>();

        /// <summary>
        /// Only the first child under the otherwise key is used; when there is none, the result is
        /// null.
        /// </summary>
        public ExclusiveRuleOtherwiseInfo OtherwiseLogic => 
            ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Otherwise).Cast<ExclusiveRuleOtherwiseInfo>().FirstOrDefault();

        ContainerInfo ILogicalContainerInfo.ContainerInfo => ParentContainer;

        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            // New children are stored under this rule and the given group key, which is exactly
            // where Conditions and OtherwiseLogic look for them.
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            // When FailedToAdd is true for this InfoId, the enumeration yields nothing at all,
            // including nothing from the parent.
            if (checkList.FailedToAdd(InfoId)) 
                yield break;
            
            foreach (ExclusiveRuleConditionInfo childInfo in Conditions)
            {
                // Unnamed conditions can never be resolved by name, so they are skipped.
                if (string.IsNullOrEmpty(childInfo.Name)) continue;
                // A null matchingName yields every named child; otherwise only children whose
                // names match exactly are yielded.
                if (matchingName == null || matchingName == childInfo.Name)
                {
                    yield return new ResolvableNamePath(childInfo, null);
                }
            }

            ExclusiveRuleOtherwiseInfo otherwiseInfo = OtherwiseLogic;
            if (!string.IsNullOrEmpty(otherwiseInfo?.Name))
            {
                if (matchingName == null || matchingName == otherwiseInfo.Name)
                {
                    yield return new ResolvableNamePath(otherwiseInfo, null);
                }
            }

            // Unless the search is local only, it continues in the logical parent with localOnly
            // set to false and the same check list.
            if (localOnly) yield break;

            foreach (ResolvableNamePath namePath in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
            {
                yield return namePath;
            }
        }
        
        public bool ChildrenCanOwnDependencies => this.LogicDependencyRole.GetChildrenCanOwnDependencies();

        public bool ChildrenCanRunInParallel => this.LogicDependencyRole.GetChildrenCanRunInParallel();

        LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
        {
            get
            {
                // A child runs in sequence whether this rule is a sequence owner or a sequence
                // child; any other role throws.
                switch (this.LogicDependencyRole)
                {
                    case LogicDependencyRole.None: return LogicDependencyRole.None;
                    case LogicDependencyRole.SequenceOwner:
                    case LogicDependencyRole.SequenceChild: return LogicDependencyRole.SequenceChild;
                }
                throw new Exception("Invalid ruleset execution model");
            }
        }

        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel => ExecutionModel.Explicit;

        public static class ExclusiveRuleDefLoader
        {
            public static void Load_Seq_ExclusiveRuleDef(Builders.BuildTaskFrame currentTaskFrame,
                Loaders.LogicDefLoadContext loadContext, RuleElements.ExclusiveRuleDef exclusiveRuleDef)
            {
                // When names are not being auto-repaired, invalid or duplicate names among the
                // active conditions or default sub-rules abort the load before any info is
                // created.
                if (loadContext.AutoRepairElementNameProblems == false)
                {
                    if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(exclusiveRuleDef.Conditions.GetActiveRuleElements(loadContext.InfoLoadEngine)))
                        return;
                    
                    if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(exclusiveRuleDef.DefaultSubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
                        return;
                }

                ExclusiveRuleInfo exclusiveRuleInfo = loadContext.AddChildInfo<ExclusiveRuleInfo>(exclusiveRuleDef);
                // The rule's own value is Boolean.
                exclusiveRuleInfo.DataType = loadContext.InfoLoadEngine.DataTypes.Boolean;

                exclusiveRuleInfo.OverriddenVersionDateExpressions = 
                    VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(
                        currentTaskFrame, loadContext.InfoLoadEngine, exclusiveRuleDef);

                // Conditions load before the otherwise branch. Each group gets a child load
                // context keyed by its group key, so the children land where Conditions and
                // OtherwiseLogic look for them.
                Loaders.LogicDefLoadContext conditionsLoadContext = loadContext.ForChildLogicContainer(exclusiveRuleInfo, LogicGroupKeys.Conditions);

                currentTaskFrame.InvokeWithErrorCheck(Load_ExclusiveRuleDef_Conditions, currentTaskFrame, conditionsLoadContext, exclusiveRuleInfo, exclusiveRuleDef);

                Loaders.LogicDefLoadContext otherwiseLoadContext = loadContext.ForChildLogicContainer(exclusiveRuleInfo, LogicGroupKeys.Otherwise);

                currentTaskFrame.InvokeWithErrorCheck(ExclusiveRuleOtherwiseInfo.ExclusiveRuleOtherwiseDefLoader.Load_ExclusiveRuleOtherwiseDef, currentTaskFrame, otherwiseLoadContext, exclusiveRuleInfo,
                    exclusiveRuleDef);

                if (loadContext.AutoRepairElementNameProblems)
                {
                    // Name repair runs only after both child groups have been loaded, so it covers
                    // every child name.
                    loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, exclusiveRuleInfo);
                }

                exclusiveRuleInfo.CheckAppendMetricInfo(loadContext.InfoLoadEngine.BuildEngine, currentTaskFrame, exclusiveRuleDef);
            }

            /// <summary>
            /// Only active elements that are SimpleRuleDef are loaded. The list is snapshotted
            /// before iteration, and conditionIndex is passed to each condition loader.
            /// </summary>
            private static void Load_ExclusiveRuleDef_Conditions(Builders.BuildTaskFrame currentTaskFrame, Loaders.LogicDefLoadContext conditionsLoadContext, 
                ExclusiveRuleInfo parentExclusiveRule, RuleElements.ExclusiveRuleDef ruleDef)
            {
                int conditionIndex = 0;
                foreach (RuleElements.SimpleRuleDef childConditionDef in ruleDef.Conditions.GetActiveRuleElements(conditionsLoadContext.InfoLoadEngine).ToList().OfType<RuleElements.SimpleRuleDef>())
                {
                    // A condition with missing or blank formula text records an authoring error
                    // and stops the loop. Conditions loaded before it stay loaded, and the ones
                    // after it are never loaded.
                    if (childConditionDef.Condition == null || string.IsNullOrWhiteSpace(childConditionDef.Condition.FormulaText))
                    {
                        conditionsLoadContext.InfoLoadEngine.RecordAuthoringError(ruleDef, "Condition", AuthoringErrorMessages.Factory.ConditionIsRequired());
                        return;
                    }
                    using (Builders.BuildTaskFrame taskFrame = currentTaskFrame.BeginFrame("Load", childConditionDef))
                    {
                        try
                        {
                            ExclusiveRuleConditionInfo.ExclusiveRuleConditionDefLoader.Load_Seq_ExclusiveRuleConditionDef(taskFrame, conditionsLoadContext,
                                parentExclusiveRule,
                                conditionIndex, childConditionDef);
                        }
                        catch (Exception exception)
                        {
                            // An exception while loading one condition is handed to its task
                            // frame, and loading of the remaining conditions stops.
                            taskFrame.ProcessException(exception);
                            return;
                        }
                    }

                    // The index advances only after a successful load, so loaded conditions
                    // receive consecutive indexes starting at 0.
                    conditionIndex++;
                }
            }
        }

        protected override void Build(Builders.BuildEngine engine, Builders.BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            
            // The override formulas are checked here, after the base build and before any child is
            // built.
            engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);

            FunctionId = FunctionIds.Seq_ExclusiveRuleFunction;

            // The conditions are snapshotted with ToList and built in order; the otherwise branch,
            // if present, is built last.
            foreach (ExclusiveRuleConditionInfo condition in Conditions.ToList())
            {
                engine.BuildInfo(taskFrame, condition);
            }

            ExclusiveRuleOtherwiseInfo otherwiseInfo = OtherwiseLogic;
            if (otherwiseInfo != null)
            {
                engine.BuildInfo(taskFrame, otherwiseInfo);
            }
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            TraceEventFrameSet exclusiveSet = new TraceEventFrameSet(
                    infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.EvaluateRule, null, null, false, languageRuleDefId, legacyDecisionTableDefId));

            TraceEvent eligibleCondition = null;
            int eligibleConditionState = 0;
            ITraceFrame passFrame = null;
            List<TraceEventFrameSet> lookupFrame = new List<TraceEventFrameSet>();
            List<TraceEvent> childEvents = new List<TraceEvent>();
            // Only ProcessElement frames are treated as branches; every other child frame is
            // ignored.
            foreach (ITraceFrame childTraceFrame in frame.GetNonPassthroughChildFrames())
            {
                if (childTraceFrame.ActivityType != TraceActivityType.ProcessElement) continue;

                // 'Short-circuit' logic - when mutually exclusive branches have been determined don't show any more processing
                if (eligibleCondition != null && eligibleConditionState == childTraceFrame.StateValueId)
                {
                    // The first later frame that shares the true condition's StateValueId becomes
                    // passFrame. Its child frames are shown under that condition, and no further
                    // branches are processed.
                    passFrame = childTraceFrame;
                    break;
                }

                TraceEvent childEvent = infoResolver.CreateTraceEvent(parentEventId, childTraceFrame, TraceActivityType.EvaluateRule, null, childTraceFrame.Result, false, languageRuleDefId, legacyDecisionTableDefId);
                ITraceFrame conditionFrame =
                    childTraceFrame
                        .GetNonPassthroughChildFrames()
                        .FirstOrDefault(f => f.ActivityType == TraceActivityType.EvaluateFunctionArgument &&
                                             LogicInfoArgument.Condition.EqualsName(f.Name));

                if (conditionFrame != null)
                {
                    // Nested calculation events from the condition argument are collected
                    // separately, and they are yielded before the rule's own event set.
                    lookupFrame.AddRange(EvalInfo.GenerateNestedCalculationTraceEvents(parentEventId, conditionFrame, infoResolver, languageRuleDefId));
                    childEvent.AddEvaluation("Condition", conditionFrame, infoResolver);
                }
                childEvents.Add(childEvent);

                // For example, if the second branch reports "true", it is remembered together with
                // its StateValueId. If no later frame shares that state, passFrame stays null and
                // the branch is listed without child frames.
                if (childEvent.Result == "true")
                {
                    eligibleCondition = childEvent;
                    eligibleConditionState = childTraceFrame.StateValueId;
                }
                else if (OtherwiseLogic != null && childTraceFrame.StateValueId == OtherwiseLogic.InfoId)
                {
                    // Reaching the otherwise branch's frame means no condition matched. Its event
                    // is forced to "true" and its own frame supplies the detail frames.
                    childEvent.Result = "true";
                    eligibleCondition= childEvent;
                    passFrame = childTraceFrame;
                    break;
                }
            }

            List<TraceEventFrameSet> conditionSets = new List<TraceEventFrameSet>();
            foreach (TraceEvent childEvent in childEvents)
            {
                // The expectation is that only a single condition will be satisifed - don't bother displaying any more
                if (childEvent == eligibleCondition && passFrame != null)
                {
                    // Only the chosen branch carries child frames; every other branch gets an
                    // event with no frames.
                    conditionSets.Add(new TraceEventFrameSet(childEvent, passFrame.GetNonPassthroughChildFrames()));
                }
                else
                {
                    conditionSets.Add(new TraceEventFrameSet(childEvent));
                }
            }
            
            foreach (TraceEventFrameSet item in lookupFrame)
            {
                yield return item;
            }
            exclusiveSet.ChildEvents = conditionSets;
            yield return exclusiveSet;
        }
        
        #region ILogicElementsContainerInfo Members

        /// <summary>
        /// The cache is filled on first access and never refreshed, so children added later do not
        /// appear in it.
        /// </summary>
        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

        /// <summary>
        /// The order is conditions first, then the otherwise branch. A missing otherwise branch
        /// (null) and rule-set parameter infos are filtered out.
        /// </summary>
        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters =>
            _cachedChildLogicElements_ExcludingParameters ?? (_cachedChildLogicElements_ExcludingParameters = Conditions.Cast<ILogicInfo>().Concat(new ILogicInfo[]{OtherwiseLogic}).Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());

        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
        {
            return ParentContainer.Values.GetChildElementsUnder(this);
        }

        #endregion
    }
}
