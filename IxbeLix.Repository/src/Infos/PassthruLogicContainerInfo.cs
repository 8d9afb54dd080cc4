/*
 * Groups inner logic under a logic element that also acts as a logical container for it,
 * delegating most container settings and name resolution to its own LogicalParentContainer. Inner
 * logic lives in ParentContainer.Values under the InnerLogic group key, so reading and adding
 * children both go through that shared store. Build builds the base, checks version selection
 * formulas and then builds each inner element. Sequencing and name lookup likewise visit this
 * element, then its inner logic, and for names then the parent.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Repository.Expressions;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Common;

namespace IxbeLix.Repository.Infos
{
    internal abstract class PassthruLogicContainerInfo : LogicInfo, IPassthruLogicContainerInfo, ILogicalContainerInfo, ISchemaContext, ILogicElementsContainerInfo
    {
        public static class LogicGroupKeys
        {
            public const string InnerLogic = "InnerLogic";
        }

        /// <summary>
        /// Filled on the first read of ChildLogicElements_ExcludingParameters and kept for the
        /// object's lifetime.
        /// </summary>
        private ILogicInfo[] _cachedChildLogicElements_ExcludingParameters;

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OverriddenVersionDateExpressions);          
        }

        public VersionSelectionFormulasInfo OverriddenVersionDateExpressions { get; set; }

        /// <summary>
        /// The child is passed through unchanged, so right-hand element ids come from the logical
        /// parent.
        /// </summary>
        string ILogicalContainerInfo.GetRightHandElementId(ValueInfo forChildValueInfo)
        {
            return LogicalParentContainer.GetRightHandElementId(forChildValueInfo);
        }

        /// <summary>
        /// The version-date entry appears only when an override is set; the InnerLogic entry is
        /// always yielded.
        /// </summary>
        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            if (this.OverriddenVersionDateExpressions != null)
            {
                yield return new LogicDebugItem("OverriddenVersionDateExpressions", this.OverriddenVersionDateExpressions.ToString());
            }
            yield return new LogicDebugItem("InnerLogic", InnerLogic);
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            // Checked before any inner logic is built, using a schema context sourced from this
            // element.
            engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);

            foreach (var child in this.InnerLogic)
            {
                engine.BuildInfo(taskFrame, child);
            }
        }

        /// <summary>
        /// An override set on this container wins; otherwise the base lookup decides.
        /// </summary>
        public override VersionSelectionFormulasInfo GetVersionSelectionFormulas(BuildEngine engine)
        {
            if (OverriddenVersionDateExpressions != null) return OverriddenVersionDateExpressions;
            return base.GetVersionSelectionFormulas(engine);
        }

        /// <summary>
        /// False for every key, so the InnerLogic group key is left out of children's full names.
        /// </summary>
        bool ILogicalContainerInfo.IncludeGroupKeyInChildrenFullName(string logicGroupKey)
        {
            return false;
        }

        public IEnumerable<LogicInfo> InnerLogic
        {
            get { return ParentContainer.Values.GetChildLogicFor(this, LogicGroupKeys.InnerLogic); }
        }

        IEnumerable<ILogicInfo> IPassthruLogicContainerInfo.InnerLogic
        {
            get { return InnerLogic.Cast<ILogicInfo>(); }
        }

        ContainerInfo ILogicalContainerInfo.ContainerInfo
        {
            get { return ParentContainer; }
        }

        T ILogicalContainerInfo.AddNewChild<T>(string logicGroupKey)
        {
            return ParentContainer.Values.AddNew<T>(this, logicGroupKey);
        }

        bool ILogicalContainerInfo.ChildrenCanOwnDependencies
        {
            get { return LogicalParentContainer.ChildrenCanOwnDependencies; }
        }

        bool ILogicalContainerInfo.ChildrenCanRunInParallel
        {
            get { return LogicalParentContainer.ChildrenCanRunInParallel; }
        }

        ExecutionModel ILogicalContainerInfo.DefaultChildExecutionModel
        {
            get { return LogicalParentContainer.DefaultChildExecutionModel; }
        }

        LogicDependencyRole ILogicalContainerInfo.DefaultChildLogicDependencyRole
        {
            get { return LogicalParentContainer.DefaultChildLogicDependencyRole; }
        }

        /// <summary>
        /// Yields named inner logic first, filtered by matchingName when it is non-null, then,
        /// unless localOnly, whatever the logical parent resolves with the same checkList. Unnamed
        /// inner logic is never yielded.
        /// </summary>
        public override IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName)
        {
            if (checkList.FailedToAdd(this.InfoId))
            {
                yield break; // circular containership; bail out
            }

            foreach (var innerLogic in InnerLogic)
            {
                if (string.IsNullOrEmpty(innerLogic.Name)) continue;
                if (matchingName != null && matchingName != innerLogic.Name) continue;

                yield return new ResolvableNamePath(innerLogic);
            }

            if (!localOnly)
            {
                foreach (var possibleResult in this.LogicalParentContainer.GetResolvableNames(checkList, localOnly, matchingName))
                {
                    yield return possibleResult;
                }
            }
        }

        /// <summary>
        /// For Explicit containers the base is sequenced from 0 and its return value dropped, so
        /// inner logic continues from nextSequence; for example, nextSequence 5 gives the first
        /// inner element 5. Otherwise inner logic continues from the number the base returns. Each
        /// inner element receives the previous result, and the last result is returned.
        /// </summary>
        public override int SetLogicIntraRingSequence(int nextSequence)
        {
            var iStart = nextSequence;

            if (this.ExecutionModel == ExecutionModel.Explicit)
            {
                base.SetLogicIntraRingSequence(0); // but it doesn't matter - there's so no longer any use for this value for Explicit containers
            }
            else
            {
                iStart = base.SetLogicIntraRingSequence(nextSequence);
            }

            // Order of execution does not impact inner logic
            foreach (var innerLogic in InnerLogic)
            {
                iStart = innerLogic.SetLogicIntraRingSequence(iStart);
            }

            return iStart;
        }

        IEnumerable<ILogicInfo> ILogicElementsContainerInfo.ChildLogicElements_ExcludingParameters
        {
            get
            {
                if (_cachedChildLogicElements_ExcludingParameters == null)
                {
                    // Null entries and rule set parameters are dropped.
                    _cachedChildLogicElements_ExcludingParameters = InnerLogic.Where(l => l != null && !(l is IRuleSetParameterInfo)).ToArray();
                }
                return _cachedChildLogicElements_ExcludingParameters;
            }
        }

        IEnumerable<IValueInfo> ILogicElementsContainerInfo.GetChildElements()
        {
            return ParentContainer.Values.GetChildElementsUnder(this);
        }		
    }
}
