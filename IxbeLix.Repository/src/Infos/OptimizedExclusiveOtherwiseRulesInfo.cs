/*
 * A passthrough logic container holding the otherwise rules of an optimized exclusive rule, which
 * is linked through UnderExclusiveRule. It builds with its own container function id and traces as
 * an always-true rule event that wraps all of its non-passthrough child frames.
 */
namespace IxbeLix.Repository.Infos
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using IxbeLix.Repository.Exceptions;
    using IxbeLix.Repository.RuleElements;
    using IxbeLix.Runtime.Tracing.Events;
    using IxbeLix.Runtime.Tracing.Frames;
    using Builders;
    using Loaders;

    internal class OptimizedExclusiveOtherwiseRulesInfo : PassthruLogicContainerInfo, IOptimizedExclusiveOtherwiseRulesInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        #region Initialization

        protected override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Info Management

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
        }

        #endregion

        #region Properties

        IOptimizedExclusiveRuleValueInfo IOptimizedExclusiveOtherwiseRulesInfo.UnderExclusiveRule => UnderExclusiveRule;

        public OptimizedExclusiveRuleValueInfo UnderExclusiveRule { get; set; }

        #endregion

        #region ILogicalContainer Line Members

        protected override string GetIconName()
        {
            // A missing UnderExclusiveRule, or one whose source is not a legacy decision table,
            // gives "IfThen"; a legacy decision table source gives "DecisionTableRow".
            return UnderExclusiveRule?.AssociatedSourceDefInfo is LegacyDecisionTableInfo ? "DecisionTableRow" : "IfThen";
        }

        public override bool ShowRuleValueChangeMessage => ShowInExecutionLog;

        protected override bool IsLegacyDecisionTableRow => UnderExclusiveRule != null && ((ILogicInfo) UnderExclusiveRule).IsLegacyDecisionTable;

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            return ((IExecutableInfo) this).RightHandElementId + "/" + forChildValueInfo.Name;
        }

        #endregion

        #region Building

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // The function id is assigned before base.Build runs, whereas the exclusive rule
            // assigns its id after its own base build.
            FunctionId = FunctionIds.OptimizedExclusiveOtherwiseRulesContainerFunction;
            base.Build(engine, taskFrame);
        }

        #endregion
            
        #region Tracing

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            // The event's result is always "true", and all of the frame's non-passthrough child
            // frames are attached to it.
            TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.EvaluateRule, null, "true", false, languageRuleDefId, legacyDecisionTableDefId);
            yield return new TraceEventFrameSet(traceEvent, frame.GetNonPassthroughChildFrames());
        }

        #endregion

        #region ILogicElementsContainerInfo Members

        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

        /// <summary>
        /// This is computed once from InnerLogic with nulls and rule-set parameter infos removed,
        /// and it is not refreshed afterwards.
        /// </summary>
        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters =>
            _cachedChildLogicElements_ExcludingParameters ?? (_cachedChildLogicElements_ExcludingParameters = InnerLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());

        #endregion
    }
}
