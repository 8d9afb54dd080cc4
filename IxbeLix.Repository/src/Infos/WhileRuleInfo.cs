/*
 * Models a while loop: a condition expression plus a group of child logic run under it. The loader
 * checks authoring rules, creates the info, and stores the formatted condition text and any
 * version date overrides. It then loads the active sub-rules under the Child group key; Build
 * later compiles the condition and builds each child. As a logical container it forbids parallel
 * children and dependency ownership, and it uses an explicit child execution model.
 * GenerateTraceEvent regroups trace frames into one event per condition evaluation, with the
 * processing frames that follow each evaluation attached to it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class WhileRuleInfo : LogicInfo, IWhileRuleInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);

            // Both the compiled condition and the override formulas are recorded as consumed, so
            // usages reach the expressions the loop depends on.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ConditionEvalInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OverriddenVersionDateExpressions);
        }

        IEvalInfo IWhileRuleInfo.ConditionEvalInfo { get { return ConditionEvalInfo; } }
        public string SourceConditionExpression { get; set; }
        public EvalInfo ConditionEvalInfo { get; set; }
        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        protected override string GetIconName()
        {
            return "While";
        }

        public override bool ShowRuleValueChangeMessage { get { return this.ShowInExecutionLog; } }
        public override bool ShowAsElementInDetailStats { get { return this.ShowInExecutionLog; } }

        static class TraceLiterals
        {
            public const string Condition = "Condition";
        }

        /// <summary>
        /// Same format as the version set's ids: this element's RightHandElementId, a slash, then
        /// the child's name.
        /// </summary>
        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            return ((IExecutableInfo)this).RightHandElementId + "/" + forChildValueInfo.Name;
        }

        /// <summary>
        /// The overrides item and the condition item appear only when set; the child logic item is
        /// always yielded, even when the list is empty.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            if (OverriddenVersionDateExpressions != null)
            {
                yield return new LogicDebugItem("OverriddenVersionDateExpressions", OverriddenVersionDateExpressions.ToString());
            }

            if (ConditionEvalInfo != null)
                yield return new LogicDebugItem("Condition", ConditionEvalInfo);
            yield return new LogicDebugItem("ChildLogic", this.ChildLogic.Cast<ILogicDebugString>());
        }

        /// <summary>
        /// The Child group key never appears in children's full names.
        /// </summary>
        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false;
        }

        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            // Formulas set on this loop take precedence over the base lookup.
            return OverriddenVersionDateExpressions ?? base.GetVersionSelectionFormulas(engine);
        }

        /// <summary>
        /// The base call numbers this element and returns the next free value, which is then
        /// threaded through each child in order. For example, with nextSequence 5, if the base
        /// returns 6 and each child uses one number, two children receive 6 and 7 and the method
        /// returns 8.
        /// </summary>
        public override int SetLogicIntraRingSequence(int nextSequence)
        {
            int inParentSequence = base.SetLogicIntraRingSequence(nextSequence);

            foreach (LogicInfo child in this.ChildLogic)
                inParentSequence = child.SetLogicIntraRingSequence(inParentSequence);

            return inParentSequence;
        }

        IEnumerable<ILogicInfo> IWhileRuleInfo.ChildLogic { get { return ChildLogic; } }

        public IEnumerable<LogicInfo> ChildLogic
        {
            get
            {
                // Queried from the parent container's table on every access; not cached.
                return ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Child);
            }
        }

        public static class LogicGroupKeys
        {
            public static string Child = "Child";
        }

        /// <summary>
        /// Yields nothing when FailedToAdd returns true for this InfoId.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            if (checkList.FailedToAdd(InfoId))
                yield break;

            // Children without a name are skipped. A null matchingName accepts every named child;
            // otherwise only an exact match is yielded.
            foreach (LogicInfo child in this.ChildLogic)
            {
                if (!string.IsNullOrEmpty(child.Name))
                {
                    if (matchingName == null || matchingName == child.Name)
                    {
                        yield return new ResolvableNamePath(child);
                    }
                }
            }

            if (localOnly)
                yield break;

            // The parent is always asked with localOnly false; this line is reached only when
            // localOnly is already false.
            foreach (var node in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
            {
                yield return node;
            }
        }

        ContainerInfo ILogicalContainerInfo.ContainerInfo
        {
            get { return ParentContainer; }
        }

        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        /// <summary>
        /// Overrides are checked and the condition is compiled under the "Condition" label before
        /// any child is built.
        /// </summary>
        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);

            ConditionEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Condition", EvalSchemaContext.NewFromSource(this), SourceConditionExpression);
            FunctionId = FunctionIds.WhileRuleFunction;

            // ToList fixes the set of children before any child build runs, so building cannot
            // change what is enumerated here.
            foreach (LogicInfo child in this.ChildLogic.ToList())
            {
                engine.BuildInfo(taskFrame, child);
            }
        }

        /// <summary>
        /// Child policies are fixed here rather than taken from the parent: no dependency role, no
        /// parallel runs, no dependency ownership, and an explicit execution model.
        /// </summary>
        LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
        {
            get { return LogicDependencyRole.None; }
        }

        bool ILogicalContainerInfo.ChildrenCanRunInParallel
        {
            get { return false; }
        }

        bool ILogicalContainerInfo.ChildrenCanOwnDependencies
        {
            get { return false; }
        }

        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
        {
            get { return ExecutionModel.Explicit; }
        }

        /// <summary>
        /// The loop neither owns dependencies nor stores an execution result of its own.
        /// </summary>
        public override bool DependencyOwner { get { return false; } }

        public override bool StoresExecutionResult { get { return false; } }

        /// <summary>
        /// Each Condition argument frame starts a new iteration event and flushes the previous one;
        /// ProcessElement frames then attach to the current iteration. For example, the frames
        /// Cond, P, P, Cond, Cond give three sets: the first with both P frames, and two with none.
        /// </summary>
        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            TraceEvent currentIterationEvent = null;
            List<ITraceFrame> currentProcessElementChildren = null;
            foreach (ITraceFrame childFrame in frame.GetNonPassthroughChildFrames())
            {
                switch (childFrame.ActivityType)
                {
                    case TraceActivityType.EvaluateFunctionArgument:
                        if (LogicInfoArgument.Condition.EqualsName(childFrame.Name))
                        {
                            if (currentIterationEvent != null)
                                yield return new TraceEventFrameSet(currentIterationEvent, currentProcessElementChildren);
                            currentProcessElementChildren = new List<ITraceFrame>();
                            currentIterationEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.EvaluateRule, null, childFrame.Result, true, languageRuleDefId, legacyDecisionTableDefId);
                            currentIterationEvent.Timestamp = childFrame.Timestamp;
                            currentIterationEvent.AddEvaluation(TraceLiterals.Condition, childFrame, infoResolver);
                        }
                        break;
                    case TraceActivityType.ProcessElement:
                        // The null-conditional drops processing frames that appear before the
                        // first condition frame.
                        currentProcessElementChildren?.Add(childFrame);
                        break;
                }
            }

            // Always yields a final set; when no condition frame was seen, its event is null and
            // its frame list is empty.
            yield return new TraceEventFrameSet(currentIterationEvent, currentProcessElementChildren ?? Enumerable.Empty<ITraceFrame>());
        }

        /// <summary>
        /// Always true, so the loop's rule value is recorded whatever ShowInExecutionLog says.
        /// </summary>
        public override bool RecordRuleValue { get { return true; } }

        /// <summary>
        /// Filled on first access from ChildLogic, with nulls and rule set parameter infos removed,
        /// and never reset afterwards.
        /// </summary>
        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters => _cachedChildLogicElements_ExcludingParameters ?? (_cachedChildLogicElements_ExcludingParameters = ChildLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());
        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;
        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements() => ParentContainer.Values.GetChildElementsUnder(this);

        public static class WhileRuleDefLoader
        {
            public static void LoadWhileRuleDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, WhileRuleDef ruleDef)
            {
                // When a check fails, the loader returns before any info is added.
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, ruleDef))
                    return;

                // The invalid and duplicate children check runs only without auto-repair; with
                // auto-repair on, bad names are repaired after loading instead.
                if (!loadContext.AutoRepairElementNameProblems && !loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
                    return;

                WhileRuleInfo result = loadContext.AddChildInfo<WhileRuleInfo>(ruleDef);

                result.FunctionId = FunctionIds.WhileRuleFunction;

                loadContext.InfoLoadEngine.CreateSourceDefInfo(ruleDef, result);

                result.SourceConditionExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(ruleDef.Condition);
                result.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, ruleDef);

                // Children are keyed under the Child group, which is the same key ChildLogic reads
                // back.
                var childContext = loadContext.ForChildLogicContainer(result, LogicGroupKeys.Child);

                LogicDefLoader.Load_ChildLogic(currentTaskFrame, childContext, ruleDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine));

                // Repair runs after the children are loaded, so it sees the names they were given
                // during loading.
                if(loadContext.AutoRepairElementNameProblems)
                    loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, result);
            }
        }
    }
}
