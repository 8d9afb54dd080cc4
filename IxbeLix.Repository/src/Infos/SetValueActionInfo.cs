/*
 * Compiles an assign action that writes the result of one expression into a target reached by
 * another, and renders its trace. The loader stores both sides as formatted text. Build turns them
 * into TargetEvalInfo and ValueEvalInfo, then checks that the target accepts an authored
 * assignment and that the two types fit. AppendInfoUsages records the value as consumed and the
 * target as updated. Trace events copy the assigned value into the event's result, and actions
 * flagged IsRuleValueAssignment produce no events at all.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
    #region Interface

    internal partial interface ISetValueActionInfo : IActionInfo
    {
        string ValueSourceExpression { get; set; }

        string TargetSourceExpression { get; set; }
    }

    #endregion Interface

    #region Info Object
    internal class SetValueActionInfo : ActionInfo, ISetValueActionInfo
    {
        /// <summary>
        /// The Value callback copies the value frame's result onto the parent event.
        /// GenerateTraceEvent creates that event with a null result, so the logged event ends up
        /// showing the assigned value.
        /// </summary>
        private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
                                                                                       {
                                                                                           new EvaluationDetailConfig(LogicInfoArgument.Target, EvaluationDetailType.Evaluation, TraceLiterals.Target), 
                                                                                           new EvaluationDetailConfig(LogicInfoArgument.Value, EvaluationDetailType.Evaluation, TraceLiterals.Value, (parentTraceEvent, valueFrame) =>
                                                                                                                                                                         {
                                                                                                                                                                             parentTraceEvent.Result = valueFrame.Result;
                                                                                                                                                                         })
                                                                                       };

        #region Info Object members
        protected override void Initialize()
        {
            base.Initialize();
        }
        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ValueEvalInfo);
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, this.TargetEvalInfo);
        }
        #endregion Info Object members

        #region Action Info members


        IEvalInfo ISetValueActionInfo.TargetEvalInfo
        {
            get { return this.TargetEvalInfo; }
        }

        IEvalInfo ISetValueActionInfo.ValueEvalInfo
        {
            get { return this.ValueEvalInfo; }
        }

        public string ValueSourceExpression { get; set; }

        public string TargetSourceExpression { get; set; }

        [InternalOnly]
        public EvalInfo TargetEvalInfo { get; set; }

        /// <summary>
        /// When this is set before Build, it is used as the target and TargetSourceExpression is
        /// not compiled.
        /// </summary>
        [InternalOnly]
        public EvalInfo TargetSourceOverrideEval { get; set; }

        [InternalOnly]
        public EvalInfo ValueEvalInfo { get; set; }

        /// <summary>
        /// When true, GenerateTraceEvent returns an empty sequence, so the action leaves no trace
        /// event.
        /// </summary>
        [InternalOnly]
        public bool IsRuleValueAssignment { get; set; }

        protected override bool SupportsTraceEvaluationDetail()
        {
            return true;
        }

        protected override string GetIconName()
        {
            return "SetValue";
        }
        #endregion Action Info members

        #region Logic Info Members

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            return base.GetLogicDebugItems()
                       .Union(new[]
                                  {
                                      new LogicDebugItem("TargetEvalInfo", this.TargetEvalInfo),
                                      new LogicDebugItem("ValueEvalInfo", this.ValueEvalInfo)
                                  });
        }
        #endregion Logic Info Members

        #region Info Object build members

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            this.DataType = engine.DataTypes.Boolean;
            this.FunctionId = FunctionIds.SetValueActionFunction;

            EvalSchemaContext outerEvalContext = EvalSchemaContext.NewFromSource(this);


            // Both expressions are compiled in one schema context made from this action, and each
            // is tagged with the property name used for its errors.
            this.TargetEvalInfo = this.TargetSourceOverrideEval ?? engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Target", outerEvalContext, this.TargetSourceExpression);
            this.ValueEvalInfo = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "Value", outerEvalContext, this.ValueSourceExpression);

            // If either side already carries an authoring error, the later checks are skipped, so
            // no follow-on errors are stacked on it.
            if (this.ValueEvalInfo.HasAuthoringError || this.TargetEvalInfo.HasAuthoringError) return;

            // The target's result must be a value info. Any other result cannot be assigned, so
            // Build records the error and stops here.
            if (!this.TargetEvalInfo.ResultContext.IsValueInfo)
            {
                engine.RecordAuthoringError(this, "Target", AuthoringErrorMessages.Factory.TargetExpressionDoesNotSupportAssignment(this.TargetSourceExpression));
                return;
            }

            ValueInfo targetValue = this.TargetEvalInfo.ResultContext.ToValueInfo();

            BuildErrorMessage error;

            // The target value itself decides whether an authored assignment is allowed, and it
            // supplies the error message when it is not.
            if (!targetValue.SupportsAuthoredValueAssignment(this, out error))
            {
                engine.RecordAuthoringError(this, "Target", error);
                return;
            }

            // A collection whose members map to primitives is rejected. Build does not return
            // here, so the type check below still runs and may add a second error.
            if (targetValue.DataType.IsCollection && targetValue.DataType.ToCollectionInfo().MapsToPrimitiveCollection)
            {
                engine.RecordAuthoringError(this, "Target", AuthoringErrorMessages.Factory.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue());
            }

            try
            {
                // A type mismatch between target and value surfaces as a BuildException and is
                // recorded without a property name.
                engine.EnsureEvalTypesForSetValue(this.TargetEvalInfo, this.ValueEvalInfo);
            }
            catch (BuildException bex)
            {
                engine.RecordAuthoringError(this, null, bex);
            }
        }

        /// <summary>
        /// While either evaluation is null, the raw expressions are shown, for example "set Total
        /// to 5". Once both exist, the built evaluations are rendered in function form.
        /// </summary>
        public override string ToString()
        {
            if (this.TargetEvalInfo == null || this.ValueEvalInfo == null)
            {
                return base.ToString() + " (set " + this.TargetSourceExpression + " to " + this.ValueSourceExpression + ")";
            }

            string target = "Target:" + this.TargetEvalInfo;
            string source = "Source:" + this.ValueEvalInfo;

            return base.ToString() + " " + FunctionEvalInfo.RenderToFunctionString("Set", target, source);
        }


        #endregion Info Object build members

        #region Trace Events & Execution/Debug Counts

        private static class TraceLiterals
        {
            public const string Target = "Target";
            public const string Value = "Value";
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            if (IsRuleValueAssignment)
            {
                return Enumerable.Empty<TraceEventFrameSet>();
            }

            TraceEvent traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame,
                                                                  TraceActivityType.SetValueAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId);


            return EvalInfo.GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, false, true, EvaluationDetailConfigs);
        }

        #endregion Trace Events & Execution/Debug Counts

        internal class SetValueActionDefLoader
        {
            public static SetValueActionInfo LoadSetValueActionDef(LogicDefLoadContext loadContext, SetValueActionDef setValueDef)
            {
                var info = loadContext.AddChildInfo<SetValueActionInfo>(setValueDef);
                info.FunctionId = FunctionIds.SetValueActionFunction;

                // The target text comes from the element's own formula formatting, while the value
                // text goes through the load engine's expression formatter.
                info.TargetSourceExpression = setValueDef.Element.BuildFormattedRuleFormula();
                info.ValueSourceExpression = loadContext.InfoLoadEngine.BuildFormattedExpression(setValueDef.Value);

                return info;
            }
        }
    }
    #endregion Info Object
}
