/*
 * Defines the rule action that clears a collection, with the loader that reads it from its
 * definition and the build step that checks it. The nested loader runs first: it adds the info as
 * a child of the load context and stores the collection as formatted formula text. Build later
 * turns that text into an evaluation that must yield a collection of container members, and
 * records an authoring error when it does not. AppendInfoUsages reports that evaluation as
 * updated, and GenerateTraceEvent reports it in the trace under the "Collection" label.
 */
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    internal class ClearCollectionActionInfo : ActionInfo, IClearCollectionActionInfo
    {
        /// <summary>
        /// Shared by every instance and passed to GenerateTraceEventAndEvaluationDetails, so the
        /// target collection's evaluation appears in the trace under the Collection literal.
        /// </summary>
        private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
        {
            new EvaluationDetailConfig(LogicInfoArgument.TargetCollection, EvaluationDetailType.Evaluation, TraceLiterals.Collection),
        };

        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEvalInfo);
        }

        // Interface members
        IEvalInfo IClearCollectionActionInfo.TargetCollectionEvalInfo => TargetCollectionEvalInfo;

        // Variable declarations
        public string TargetCollectionExpression { get; set; }
        public EvalInfo TargetCollectionEvalInfo { get; set; }

        protected override string GetIconName()
        {
            return "ClearCollection";
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems()
                .Union(new[]
                {
                    new LogicDebugItem("TargetCollectionEvalInfo", TargetCollectionEvalInfo),
                });
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            // The action's own result type is Boolean, as with the other actions built in these
            // files.
            DataType = engine.DataTypes.Boolean;

            FunctionId = FunctionIds.ClearCollectionActionFunction;

            // Built in a schema context taken from this info. The expression can be null here,
            // because the loader sets it only when the definition has a collection.
            TargetCollectionEvalInfo = engine.BuildEvalInfoToCollectionWithErrorCheck(taskFrame, this, "TargetCollection", EvalSchemaContext.NewFromSource(this), TargetCollectionExpression);

            // When the result is not a collection, Build stops here without recording an error of
            // its own. Only a collection result goes on to the member check below.
            if (!TargetCollectionEvalInfo.ResultDataType.IsCollection)
            {
                return;
            }

            // A collection is accepted only when its member type is a container, so a collection
            // of primitive values is reported as an authoring error under TargetCollection.
            if (!TargetCollectionEvalInfo.ResultDataType.ToCollectionInfo().MemberDataType.IsContainer)
            {
                engine.RecordAuthoringError(this, "TargetCollection", AuthoringErrorMessages.Factory.CollectionIsNotAComplexOrEntityCollection());
                return;
            }
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
        {
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(
                infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ClearCollectionAction, languageRuleDefId: languageRuleDefId, legacyDecisionTableDefId: legacyDecisionTableDefId),
                frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
        }

        internal class ClearCollectionActionDefLoader
        {
            public static void LoadClearCollectionActionDef(LogicDefLoadContext loadContext, ClearCollectionActionDef actionDef)
            {
                // If this check fails, no info is added for this definition.
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;

                var info = loadContext.AddChildInfo<ClearCollectionActionInfo>(actionDef);
                
                // Without a collection, TargetCollectionExpression stays null and Build receives
                // null.
                if (actionDef.Collection != null)
                {
                    info.TargetCollectionExpression = actionDef.Collection.BuildFormattedRuleFormula();
                }
            }
        }

        private static class TraceLiterals
        {
            public const string Collection = "Collection";
        }
    }
}
