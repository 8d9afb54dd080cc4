/*
 * Models one condition branch of an exclusive rule. The nested loader creates it from a rule
 * definition, storing the parent rule, the branch index and the formatted condition text, and
 * loads the child logic under the "Child" group key. Build then checks any overridden version
 * formulas, compiles the condition into ConditionEval and builds each child. The object holds no
 * child list of its own: ChildLogic queries the parent container's values on every access, while
 * the parameter-free interface view caches its first result. The same child query drives
 * sequencing, name resolution and debug output.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Infos
{
    internal class ExclusiveRuleConditionInfo : LogicInfo, IExclusiveRuleConditionInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Links this condition to its compiled condition and to any overridden version
            // formulas in the usage table; ConditionEval is only assigned in Build.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ConditionEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OverriddenVersionDateExpressions);
        }

        IEvalInfo IExclusiveRuleConditionInfo.ConditionEval
        {
            get { return ConditionEval; }
        }

        IExclusiveRuleInfo IExclusiveRuleConditionInfo.ExclusiveRule
        {
            get { return ExclusiveRule; }
        }

        public string SourceConditionExpression { get; set; }

        public EvalInfo ConditionEval { get; set; }

        public int ConditionIndex { get; set; }

        public ExclusiveRuleInfo ExclusiveRule { get; set; }

        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        protected override bool SupportsTraceEvaluationDetail()
        {
            return true;
        }

        protected override string GetIconName()
        {
            var parentLogic = LogicalParentContainer as LogicInfo;
            // Rows of a legacy decision table get their own icon; a parent that is not a
            // LogicInfo, or has no such source definition, falls through to "IfThen".
            if (parentLogic?.AssociatedSourceDefInfo is LegacyDecisionTableInfo)
            {
                return "DecisionTableRow";
            }
            return "IfThen";
        }

        public override bool ShowRuleValueChangeMessage
        {
            get { return ShowInExecutionLog; }
        }

        public override bool ShowAsElementInDetailStats
        {
            get { return ShowInExecutionLog; }
        }

        protected override bool IsLegacyDecisionTableRow
        {
            // Taken from the parent exclusive rule, so ExclusiveRule must be set before this is
            // read.
            get { return ((ILogicInfo)ExclusiveRule).IsLegacyDecisionTableRow; }
        }

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            // Example: with RightHandElementId "R/C1" and a child named "X", the result is
            // "R/C1/X".
            return ((IExecutableInfo)this).RightHandElementId + "/" + forChildValueInfo.Name;
        }

        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false;
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // Version formulas appear only when overridden and the condition only once built; the
            // children entry is always yielded, even when empty.
            if (OverriddenVersionDateExpressions != null)
            {
                yield return new LogicDebugItem("OverriddenVersionDateExpressions", OverriddenVersionDateExpressions.ToString());
            }
            if (ConditionEval != null)
            {
                yield return new LogicDebugItem("Condition", ConditionEval);
            }
            yield return new LogicDebugItem("Children", ChildLogic.Cast<ILogicDebugString>());
        }

        public override bool StoresExecutionResult
        {
            get { return false; }
        }

        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            // An overriding formula set from the definition wins; otherwise the inherited lookup
            // decides.
            return OverriddenVersionDateExpressions ?? base.GetVersionSelectionFormulas(engine);
        }

        public override int SetLogicIntraRingSequence(int nextSequence)
        {
            int sequence = base.SetLogicIntraRingSequence(nextSequence);
            // In parallel mode every child gets the same sequence and the whole group uses one
            // step: if the base returns 5, each child gets 5 and 6 is returned.
            if (ChildrenCanRunInParallel)
            {
                foreach (var child in ChildLogic)
                {
                    child.SetLogicIntraRingSequence(sequence);
                }
                sequence++;
            }
            else
            {
                // In sequence mode the numbers are chained: each child starts from the value the
                // previous child returned, and the last value is returned.
                foreach (var child in ChildLogic)
                {
                    sequence = child.SetLogicIntraRingSequence(sequence);
                }
            }
            return sequence;
        }

        IEnumerable<ILogicInfo> IExclusiveRuleConditionInfo.ChildLogic
        {
            get { return ChildLogic; }
        }

        public IEnumerable<LogicInfo> ChildLogic
        {
            // Recomputed from the parent container on each read, so it reflects children added
            // since the last call.
            get { return ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Child); }
        }

        ContainerInfo ILogicalContainerInfo.ContainerInfo
        {
            get { return ParentContainer; }
        }

        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            // Keeps one info from being walked twice in the same lookup: once FailedToAdd reports
            // this InfoId, nothing more is yielded.
            if (checkList.FailedToAdd(InfoId))
            {
                yield break;
            }

            foreach (var child in ChildLogic)
            {
                // Unnamed children are skipped, and a null matchingName lets every name through.
                if (!string.IsNullOrEmpty(child.Name) && (matchingName == null || matchingName == child.Name))
                {
                    yield return new ResolvableNamePath(child, null);
                }
            }

            // With localOnly, only this condition's own children are offered.
            if (localOnly)
            {
                yield break;
            }

            // Parent containers are always searched with localOnly false, using the same
            // checkList.
            foreach (var namePath in LogicalParentContainer.GetResolvableNames(checkList, false, matchingName))
            {
                yield return namePath;
            }
        }

        public bool ChildrenCanOwnDependencies
        {
            get { return LogicDependencyRuleExtentions.GetChildrenCanOwnDependencies(LogicDependencyRole); }
        }

        public bool ChildrenCanRunInParallel
        {
            get { return LogicDependencyRuleExtentions.GetChildrenCanRunInParallel(LogicDependencyRole); }
        }

        LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
        {
            get
            {
                // The role of a child follows from this condition's role. Any role other than
                // None, SequenceOwner or SequenceChild throws.
                switch (LogicDependencyRole)
                {
                    case LogicDependencyRole.None:
                        return LogicDependencyRole.None;
                    case LogicDependencyRole.SequenceOwner:
                    case LogicDependencyRole.SequenceChild:
                        return LogicDependencyRole.SequenceChild;
                    default:
                        throw new Exception("Invalid ruleset execution model");
                }
            }
        }

        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
        {
            // Children of a condition use the explicit execution model by default.
            get { return ExecutionModel.Explicit; }
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            // Both checks use a schema context built from this condition; errors found here are
            // reported through the task frame.
            engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);
            ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, this, "Condition", EvalSchemaContext.NewFromSource(this), SourceConditionExpression);
            FunctionId = FunctionIds.Seq_ExclusiveRuleConditionFunction;
            // ToList fixes the set of children before any of them is built, because ChildLogic is
            // a fresh query each time.
            foreach (var child in ChildLogic.ToList())
            {
                engine.BuildInfo(taskFrame, child);
            }
        }

        public override bool RecordRuleValue
        {
            get { return true; }
        }

        public static class LogicGroupKeys
        {
            /// <summary>
            /// Shared key under which the loader stores children and ChildLogic reads them back;
            /// the two must match.
            /// </summary>
            public static string Child = "Child";
        }

        public class ExclusiveRuleConditionDefLoader
        {
            public static void Load_Seq_ExclusiveRuleConditionDef(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ExclusiveRuleInfo parentExclusiveRule, int conditionIndex, SimpleRuleDef exclusiveConditionDef)
            {
                // When names are not auto-repaired, invalid or duplicate child elements stop the
                // load, and no condition info is created at all.
                if (!loadContext.AutoRepairElementNameProblems)
                {
                    if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(exclusiveConditionDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine)))
                    {
                        return;
                    }
                }

                var exclusiveCondition = loadContext.AddChildInfo<ExclusiveRuleConditionInfo>(exclusiveConditionDef);
                exclusiveCondition.ExclusiveRule = parentExclusiveRule;
                exclusiveCondition.ConditionIndex = conditionIndex;
                exclusiveCondition.SourceConditionExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(exclusiveConditionDef.Condition);

                // Load the Versioning structure if it exists
                exclusiveCondition.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, exclusiveConditionDef);

                // Ties loaded children to this condition under the Child key, which is what
                // ChildLogic later queries.
                var childLogicLoadContext = loadContext.ForChildLogicContainer(exclusiveCondition, LogicGroupKeys.Child);
                LogicDefLoader.Load_ChildLogic(currentTaskFrame, childLogicLoadContext, exclusiveConditionDef.SubRules.GetActiveRuleElements(loadContext.InfoLoadEngine));
                if (loadContext.AutoRepairElementNameProblems)
                {
                    // Names are repaired only after the children exist, so the repair can see
                    // them.
                    loadContext.RepairBadElementNames(loadContext.InfoLoadEngine.BuildEngine, exclusiveCondition);
                }
                // Runs last, once the condition and its children are fully loaded.
                exclusiveCondition.CheckAppendMetricInfo(loadContext.InfoLoadEngine.BuildEngine, currentTaskFrame, exclusiveConditionDef);
            }
        }
        #region ILogicElementsContainerInfo
        /// <summary>
        /// Filled on the first read and not cleared by code in this class.
        /// </summary>
        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
        {
            get
            {
                if (_cachedChildLogicElements_ExcludingParameters == null)
                {
                    // Drops null entries and rule-set parameters from the children.
                    _cachedChildLogicElements_ExcludingParameters = ChildLogic
                        .Where(l => l != null && !(l is IRuleSetParameterInfo))
                        .ToArray();
                }
                return _cachedChildLogicElements_ExcludingParameters;
            }
        }

        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
        {
            // Child elements come from the parent container's values, looked up for this
            // condition.
            return ParentContainer.Values.GetChildElementsUnder(this);
        }
        #endregion
    }
}
