/*
 * Models the fallback branch of an exclusive rule. The nested loader creates it from the rule's
 * default sub-rules, but only when some of them are active. It then names the branch, optionally
 * checks those sub-rules, and loads them as child logic under the Child group key. The children
 * live in the parent container's values, keyed by this info and that key, and every child-related
 * member reads them from there. Usage reporting, sequencing, name resolution and building all walk
 * that child list, and usages and name lookups also defer to the logical parent.
 */
namespace IxbeLix.Repository.Infos
{
    using System.Collections.Generic;
    using System.Linq;
    using IxbeLix.Repository.Infos.Loaders;

    /// <summary>
    /// Fallback branch of an exclusive rule; it holds the actions that run when no condition holds.
    /// </summary>
    internal class ExclusiveRuleOtherwiseInfo : LogicInfo, IExclusiveRuleOtherwiseInfo, ILogicalContainerInfo, ILogicElementsContainerInfo
    {
        /// <summary>
        /// ChildLogic and the loader both use this key to store and look up children, so they must
        /// agree on it.
        /// </summary>
        public static class LogicGroupKeys
        {
            public static string Child = "Child";
        }
        
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Runs after the base usages have been appended; see AppendInfoUsages.
        /// </summary>
        private void OnAppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            foreach (LogicInfo child in ChildLogic)
            {
                // Each child is recorded as a child of the exclusive rule, which is the logical
                // parent, rather than of this branch.
                infoUsageTable.AddUsage(child, InfoUsageType.ChildOf, LogicalParentContainer);
            }
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // The base usages are appended first, then one ChildOf usage for each child.
            OnAppendInfoUsages(infoUsageTable);
        }

        IExclusiveRuleInfo IExclusiveRuleOtherwiseInfo.ExclusiveRule => ExclusiveRule;

        public ExclusiveRuleInfo ExclusiveRule { get; set; }

        protected override string GetIconName()
        {
            // A legacy decision table parent gives "DecisionTableRow". Any other parent gives
            // "IfThen", including a parent that is not a LogicInfo, because the cast then yields
            // null.
            return (LogicalParentContainer as LogicInfo)?.AssociatedSourceDefInfo is LegacyDecisionTableInfo ? "DecisionTableRow" : "IfThen";
        }

        /// <summary>
        /// Both this flag and the next one follow ShowInExecutionLog.
        /// </summary>
        public override bool ShowRuleValueChangeMessage => ShowInExecutionLog;

        public override bool ShowAsElementInDetailStats => ShowInExecutionLog;

        /// <summary>
        /// Requires ExclusiveRule to be set, which the loader does; a branch created without it
        /// would throw here.
        /// </summary>
        protected override bool IsLegacyDecisionTableRow => ((ILogicInfo) ExclusiveRule).IsLegacyDecisionTable;

        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            // For example, a right-hand id of "R1" and a child value named "Amount" give
            // "R1/Amount".
            return ((IExecutableInfo) this).RightHandElementId + "/" + forChildValueInfo.Name;
        }

        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false; // Ignore group key when calculating the ChildrenFullName of 'otherwise' logic.
        }
        
        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            yield return new LogicDebugItem("Children", ChildLogic.Cast<ILogicDebugString>());
        }

        /// <summary>
        /// The branch stores no execution result of its own.
        /// </summary>
        public override bool StoresExecutionResult => false;

        /// <summary>
        /// Suppose the base returns 5 and there are three children. In parallel, each child is
        /// given 5 and the method returns 6. In sequence, the first child is given 5 and returns
        /// some n, the second is given n, and so on; the last child's return value is the result.
        /// </summary>
        public override int SetLogicIntraRingSequence(int nextSequence)
        {
            int nextNextSequence = base.SetLogicIntraRingSequence(nextSequence);
            // Parallel children all share one slot and the counter moves on by one; in sequence,
            // each child takes numbers in turn.
            if (ChildrenCanRunInParallel)
            {
                foreach (LogicInfo child in ChildLogic)
                {
                    child.SetLogicIntraRingSequence(nextNextSequence);
                }
                nextNextSequence++;
            }
            else
            {
                foreach (LogicInfo child in ChildLogic)
                {
                    nextNextSequence = child.SetLogicIntraRingSequence(nextNextSequence);
                }
            }
            return nextNextSequence;
        }

        IEnumerable<ILogicInfo> IExclusiveRuleOtherwiseInfo.ChildLogic => ChildLogic;

        /// <summary>
        /// The list is looked up again on each read, so it reflects the container's current
        /// contents.
        /// </summary>
        public IEnumerable<LogicInfo> ChildLogic => 
            ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.Child);

        ContainerInfo ILogicalContainerInfo.ContainerInfo => ParentContainer;

        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            // If checkList rejects this info's id, nothing is yielded. The same checkList is then
            // passed up the parent chain.
            if (checkList.FailedToAdd(InfoId)) 
                yield break;
            
            foreach (LogicInfo childInfo in ChildLogic)
            {
                // Unnamed children are never yielded. A null matchingName yields every named
                // child, while a non-null one yields only children with exactly that name.
                if (string.IsNullOrEmpty(childInfo.Name)) continue;
                if (matchingName == null || matchingName == childInfo.Name)
                {
                    yield return new ResolvableNamePath(childInfo, null);
                }
            }
            if (localOnly) yield break;

            // Non-local lookups carry on in the logical parent, which is always asked with
            // localOnly set to false.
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
                // None maps to None, and both sequence roles map to SequenceChild. Any other role
                // falls through to the exception.
                switch (this.LogicDependencyRole)
                {
                    case LogicDependencyRole.None: return LogicDependencyRole.None;
                    case LogicDependencyRole.SequenceOwner:
                    case LogicDependencyRole.SequenceChild: return LogicDependencyRole.SequenceChild;
                }
                throw new System.Exception("Invalid ruleset execution model");
            }
        }

        /// <summary>
        /// Children of the branch default to the explicit execution model, whatever this info's own
        /// model is.
        /// </summary>
        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel => ExecutionModel.Explicit;

        protected override void Build(Builders.BuildEngine engine, Builders.BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            // The function id is set after the base build, so this value is the one that stays.
            FunctionId = FunctionIds.Seq_ExclusiveRuleOtherwiseFunction;

            // Snapshot, because building a child may change the container.
            foreach (LogicInfo child in ChildLogic.ToList())
            {
                engine.BuildInfo(taskFrame, child);
            }
        }

        #region ILogicElementsContainerInfo Members

        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

        /// <summary>
        /// The filtered array is built on first read and reused after that. Children added later
        /// are not included.
        /// </summary>
        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters =>
            _cachedChildLogicElements_ExcludingParameters ?? (_cachedChildLogicElements_ExcludingParameters = ChildLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray());

        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
        {
            return ParentContainer.Values.GetChildElementsUnder(this);
        }

        #endregion

        public static class ExclusiveRuleOtherwiseDefLoader
        {
            public static void Load_ExclusiveRuleOtherwiseDef(
                Builders.BuildTaskFrame currentTaskFrame, 
                Loaders.LogicDefLoadContext otherwiseLoadContext, 
                ExclusiveRuleInfo parentExclusiveRule,
                RuleElements.ExclusiveRuleDef exclusiveRuleDef)
            {
                // The active elements are copied into a list so the count check and the later
                // loading use the same set.
                var ruleElementDefs = exclusiveRuleDef.DefaultSubRules.GetActiveRuleElements(otherwiseLoadContext.InfoLoadEngine).ToList();
                // With no active fallback rules, no Otherwise info is created, so OtherwiseLogic
                // stays null.
                if (ruleElementDefs.Count <= 0)
                    return;

                // The branch's definition is DefaultSubRulesRoot, not the exclusive rule
                // definition.
                ExclusiveRuleOtherwiseInfo otherwiseInfo = otherwiseLoadContext.AddChildInfo<ExclusiveRuleOtherwiseInfo>(exclusiveRuleDef.DefaultSubRulesRoot);
                otherwiseInfo.ExclusiveRule = parentExclusiveRule;
                // Fixed name, so rules can resolve this branch as "Otherwise".
                otherwiseInfo.Name = "Otherwise";

                if (!otherwiseLoadContext.AutoRepairElementNameProblems)
                {
                    // Unlike the conditions check, this runs after the info has been added, so a
                    // failed check leaves an empty Otherwise branch in place.
                    if (!otherwiseLoadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_RuleElementCollectionForInvalidAndDuplicateChildren(ruleElementDefs))
                        return;
                }

                // The child context targets this info under the Child key, so loaded children land
                // exactly where ChildLogic looks for them.
                Loaders.LogicDefLoadContext logicDefLoadContext = otherwiseLoadContext.ForChildLogicContainer(otherwiseInfo, LogicGroupKeys.Child);

                Loaders.LogicDefLoader.Load_ChildLogic(currentTaskFrame, logicDefLoadContext, ruleElementDefs);
            }
        }
    }
}
