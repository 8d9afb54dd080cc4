/*
 * Defines the action that copies one container value, such as an entity, into another. The loader
 * stores the target and source field formulas and the copy mode, and records an invalid mode as an
 * authoring error. Build resolves the target, wraps it in a get-or-create step, resolves the
 * source, and checks that both are containers. By-reference mode becomes a plain value assignment,
 * and any other mode builds a member copy. The resulting Action is what usage tracking and tracing
 * refer to.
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
    internal class CopyEntityActionInfo : ActionInfo, ICopyEntityActionInfo
    {
        protected override void Initialize()
        {
            base.Initialize();
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Only the built Action is registered, and it stays null when Build stops on an error.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Action);
        }

        // Interface members
        IEvalInfo ICopyEntityActionInfo.Action => Action;
        IEvalInfo ICopyEntityActionInfo.TargetEvalInfo => TargetEvalInfo;

        // Variable declarations
        public EvalInfo Action { get; set; }
        public string TargetContainerExpression { get; set; }
        public string SourceContainerExpression { get; set; }
        public string ExistingContainerLookupKey { get; set; }
        public CopyMode CopyContainerMode { get; set; }
        /// <summary>
        /// Holds the target as first resolved, before Build applies the get-or-create wrapping.
        /// </summary>
        public EvalInfo TargetEvalInfo { get; set; }

        protected override string GetIconName()
        {
            return "CopyEntity";
        }

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems()
                .Union(new[]
                {
                    new LogicDebugItem("Action", Action),
                });
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // Lets both container checks below report their errors before the build stops.
            bool success = true;

            base.Build(engine, taskFrame);
            DataType = engine.DataTypes.Boolean;
            FunctionId = FunctionIds.CopyEntityActionFunction;

            var valueSchemaContext = EvalSchemaContext.NewFromSource(this);

            var toContainerValueEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Target",
                valueSchemaContext,
                TargetContainerExpression);
            // Kept even when it carries an authoring error.
            TargetEvalInfo = toContainerValueEval;

            EvalInfo toContainerEval;
            // The get-or-create wrapper is built only over a target that resolved without error.
            // Otherwise the erroring evaluation is carried forward, so the check after the source
            // build returns early.
            if (!toContainerValueEval.HasAuthoringError)
            {
                EvalInfo BuildEvalGetOrCreateContainerFunc() => engine.BuildEvalToGetOrCreateContainer(toContainerValueEval);

                toContainerEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Target",
                    BuildEvalGetOrCreateContainerFunc);
            }
            else
            {
                toContainerEval = toContainerValueEval;
            }

            var fromContainerEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Source",
                valueSchemaContext,
                SourceContainerExpression);

            // The container checks run only when both sides built without error.
            if (toContainerEval.HasAuthoringError
                || fromContainerEval.HasAuthoringError)
            {
                return;
            }
            // Tested on the wrapped target, so the type checked is the one the get-or-create step
            // produces.
            if (!toContainerEval.ResultDataType.IsContainer)
            {
                engine.RecordAuthoringError(this, "Target",
                    AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnEntity(TargetContainerExpression));
                success = false;
            }
            if (!fromContainerEval.ResultDataType.IsContainer)
            {
                engine.RecordAuthoringError(this, "Source",
                    AuthoringErrorMessages.Factory.UnableToResolveExpressionToAnEntity(SourceContainerExpression));
                success = false;
            }
            if (!success)
            {
                return;
            }

            // By reference, the target is set to the source value itself. Every other mode builds
            // a member copy with that mode and a fresh empty container stack.
            if (CopyContainerMode == CopyMode.ByReference)
            {
                Action = engine.BuildEvalForSetValue(toContainerEval, fromContainerEval, true);
            }
            else
            {
                Action = engine.BuildEvalToCopyContainer(taskFrame,
                    new CheckedEvalToContainer(fromContainerEval),
                    new CheckedEvalToContainer(toContainerEval),
                    CopyContainerMode,
                    new Stack<ContainerInfo>());
            }
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, System.Guid languageRuleDefId, System.Guid legacyDecisionTableDefId)
        {
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(
                infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.CopyEntityAction, languageRuleDefId: languageRuleDefId, legacyDecisionTableDefId: legacyDecisionTableDefId), frame, infoResolver, languageRuleDefId, true, true,
                new[]
                {
                    new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction),
                });
        }

        internal class CopyEntityActionDefLoader
        {
            public static void LoadCopyEntityActionDef(LogicDefLoadContext loadContext,
                CopyEntityActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef)) return;

                // Called without arguments here, unlike in the copy collection loader. An invalid
                // mode is recorded, but loading goes on and the mode is still stored.
                if(!actionDef.CopyMode.IsValid())
                {
                    loadContext.InfoLoadEngine.RecordAuthoringError(actionDef, "CopyMode", AuthoringErrorMessages.Factory.CopyModeInvalid(actionDef.CopyMode.ToString()));
                }

                var actionInfo = loadContext.AddChildInfo<CopyEntityActionInfo>(actionDef);
                actionInfo.TargetContainerExpression = actionDef.CopyToField.BuildFormattedRuleFormula();
                actionInfo.SourceContainerExpression = actionDef.CopyFromField.BuildFormattedRuleFormula();
                actionInfo.CopyContainerMode = actionDef.CopyMode;
                // The same fixed key string that the copy collection action sets during Build.
                actionInfo.ExistingContainerLookupKey = "ExistingContainerLookupKey";
            }
        }
    }
}
