/*
 * Defines the action that calls a named JavaScript function with authored arguments and can assign
 * its return value to a target. The loader stores the function name, the async flag, an optional
 * target formula and one argument entry per parameter value. Build then compiles every argument's
 * source formula and, if a target formula exists, resolves it and checks that it is an assignable
 * value that is not a collection. Each of these two steps runs through BuildAspectWithErrorCheck
 * under its own aspect name. The argument collection is reported to usage tracking as consumed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System.Collections;


namespace IxbeLix.Repository.Infos
{
    internal class ExecuteJavaScriptFunctionActionInfo : ActionInfo, IExecuteJavaScriptFunctionActionInfo
    {

        /// <summary>
        /// Created in Initialize and not replaced afterward. Both the public Arguments property and
        /// the interface's read-only view come from it.
        /// </summary>
        private ExecuteJavaScriptFunctionActionInfoArgumentsCollection _arguments;

        protected override void Initialize()
        {
            base.Initialize();
            this._arguments = new ExecuteJavaScriptFunctionActionInfoArgumentsCollection(this);
        }

        public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
        {
            base.AppendInfoUsages(infoUsageTable);
            // Each argument counts as a consumed info. The result target counts as updated, and it
            // stays null when no target formula was given.
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Arguments.Cast<IInfo>());
            infoUsageTable.AddUsage(this, InfoUsageType.Updates, this.EvalToResultTarget);
        }



        #region Public properties

        IExecuteJavaScriptFunctionActionInfoArgumentsCollection IExecuteJavaScriptFunctionActionInfo.Arguments
        {
            // Returns the cached read-only snapshot of the arguments, which is rebuilt after each
            // change.
            get { return this.Arguments.ReadOnly; }
        }

        IEvalInfo IExecuteJavaScriptFunctionActionInfo.EvalToResultTarget
        {
            get { return this.EvalToResultTarget; }
        }

        public string SourceFunctionName { get; set; }
        public bool IsAsync { get; set; }
        public string TargetAssignmentExpression { get; set; }

        public ExecuteJavaScriptFunctionActionInfoArgumentsCollection Arguments
        {
            get { return this._arguments; }
        }

        /// <summary>
        /// Set true by the arguments collection on any change and never cleared there.
        /// </summary>
        public bool Arguments_HasMembers { get; set; }

        public EvalInfo EvalToResultTarget { get; set; }

        #endregion

        protected override string GetIconName()
        {
            return "ExecuteJavaScriptFunction";
        }

        

        public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
        {
            // Materialized into a list so the Union runs once. The Arguments item is cast lazily,
            // so each argument is read as ILogicDebugString only when that item is enumerated.
            return new List<LogicDebugItem>(base.GetLogicDebugItems().Union(new LogicDebugItem[]
                                                                {
                                                                       new LogicDebugItem("EvalToResultTarget", this.EvalToResultTarget),
                                                                       new LogicDebugItem("Arguments", this.Arguments.Cast<ILogicDebugString>())
                                                                }));
        }

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);
            this.DataType = engine.DataTypes.Boolean;
            this.FunctionId = FunctionIds.ExecuteJavaScriptFunctionActionFunction;
            // Arguments are built before the result target, and each step is handed to
            // BuildAspectWithErrorCheck under its own aspect name.
            this.BuildAspectWithErrorCheck(engine, "Arguments", () => this.BuildArguments(engine, taskFrame));
            this.BuildAspectWithErrorCheck(engine, "Target", () => this.BuildResultAssignmentAction(engine, taskFrame));
        }

        private void BuildArguments(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // Works over a list copy of the arguments. Each argument's formula is built in this
            // action's context and stored on that argument.
            var arguments = this.Arguments.ToList();
            for (var i = 0; i < arguments.Count; i++ )
            {
                arguments[i].InputValueEval = engine.BuildEvalInfo(taskFrame, this, arguments[i].SourceExpression);
            }
        }

        private void BuildResultAssignmentAction(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            // A null target means the return value is not assigned, and EvalToResultTarget then
            // stays unset.
            if (this.TargetAssignmentExpression != null)
            {
                var targetEvalInfo = engine.BuildEvalInfo(taskFrame, this, this.TargetAssignmentExpression);
                // A collection is rejected as a return target.
                if (targetEvalInfo.ResultDataType.IsCollection)
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedAssignmentOfCollectionFromMethodResult(targetEvalInfo.ExpressionSyntax));
                }

                // The target must resolve to a value info that accepts an authored assignment.
                // Anything else throws a BuildException with a message built from the expression
                // or from the value info.
                if (targetEvalInfo.ResultContext.IsValueInfo)
                {
                    BuildErrorMessage sourceErrorMessage;
                    if (targetEvalInfo.ResultContext.ToValueInfo().SupportsAuthoredValueAssignment(this, out sourceErrorMessage) == false)
                    {
                        throw new BuildException(sourceErrorMessage);
                    }
                }
                else
                {
                    throw new BuildException(AuthoringErrorMessages.Factory.ExpressionCouldNotBeResolvedToAnAssignableElement(targetEvalInfo.ExpressionSyntax));
                }

                // Assigned only after every check passes, so a failed target leaves the property
                // unset.
                this.EvalToResultTarget = targetEvalInfo;
            }
        }

        public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
        {
            return EvalInfo.GenerateTraceEventAndEvaluationDetails(
                infoResolver.CreateTraceEvent(parentEventId, frame,
                                              TraceActivityType.ExecuteJavaScriptFunctionAction,
                                              null, null, false, languageRuleDefId, legacyDecisionTableDefId), frame,
                infoResolver, languageRuleDefId, true, true,
                EvaluationDetailConfigs);
        }

        /// <summary>
        /// Traces the function name as an attribute labeled Function Name, and the result action as
        /// a composed action.
        /// </summary>
        private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
                                            new EvaluationDetailConfig[]
                                                {
                                                    new EvaluationDetailConfig(LogicInfoArgument.FunctionName,
                                                                               EvaluationDetailType.Attribute,
                                                                               TraceLiterals.FunctionName),
                                                    new EvaluationDetailConfig(LogicInfoArgument.ResultAction,
                                                                               EvaluationDetailType.ComposedAction)
                                                };

        internal class ExecuteJavaScriptFunctionActionDefLoader
    {
        public static void LoadExecuteJavaScriptFunctionActionDef(LogicDefLoadContext loadContext, ExecuteJavaScriptFunctionActionDef executeJavaScriptFunctionDef)
        {
            var checkers = loadContext.InfoLoadEngine.AuthoringErrorCheckers;
            // A failed check stops loading before any info is added.
            if (checkers.Ensure_ActionIsNotUnderOptimized(loadContext, executeJavaScriptFunctionDef) == false) return;

            var info = loadContext.AddChildInfo<ExecuteJavaScriptFunctionActionInfo>(executeJavaScriptFunctionDef);
            info.SourceFunctionName = executeJavaScriptFunctionDef.FunctionName;
            info.IsAsync = executeJavaScriptFunctionDef.IsAsync;
            // Null, empty or whitespace text leaves the target null, so Build skips the
            // assignment.
            if (!String.IsNullOrWhiteSpace(executeJavaScriptFunctionDef.FunctionReturnAssignTo))
                info.TargetAssignmentExpression = executeJavaScriptFunctionDef.FunctionReturnAssignTo;
            // Arguments are added in the order of the parameter values. Each one keeps its own
            // source definition info, name and argument formula.
            foreach (var argumentDef in executeJavaScriptFunctionDef.ParameterValues)
            {
                var arg = info.Arguments.AddNew();
                arg.SourceDefInfo = SourceDefInfo.SourceDefLoader.CreateSourceDefInfo(loadContext.InfoLoadEngine, argumentDef);
                arg.ArgumentName = argumentDef.Name;
                arg.SourceExpression = argumentDef.ArgValue.BuildFormattedRuleFormula();
            }
        }
    }

        private static class TraceLiterals
        {
            public const string FunctionName = "Function Name";
        }
    }
}
