/*
 * Models an action that runs another rule set. The loader stores the target formula and the
 * argument formulas with their positions. Build resolves the target, either as an independent rule
 * set found by name or as an expression, and pairs each argument with a target parameter. It then
 * compiles the argument values into an execute-rule-set eval, which becomes Action. Target errors
 * place an error-raising eval in Action, while a parameter mismatch returns with Action unchanged.
 * The argument collection caches a read-only wrapper and drops it on every change. The two static
 * helpers take any owner and argument list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	//readonly collections
	internal class ReadOnlyExecuteRuleSetActionInfoArgumentsCollection
			: ReadOnlyInfoCollection<IExecuteRuleSetArgumentInfo>, IExecuteRuleSetActionInfoArgumentsCollection
	{
		internal ReadOnlyExecuteRuleSetActionInfoArgumentsCollection(List<IExecuteRuleSetArgumentInfo> inner)
				: base(inner) { }
	}

	//writable collections
	internal class ExecuteRuleSetActionInfoArgumentsCollection : InfoCollection<ExecuteRuleSetArgumentInfo, IExecuteRuleSetArgumentInfo>
	{
		/// <summary>
		/// Cached wrapper for interface callers; null means it must be rebuilt on the next ReadOnly
		/// access.
		/// </summary>
		private ReadOnlyExecuteRuleSetActionInfoArgumentsCollection _readOnlyCopy;
		public ExecuteRuleSetActionInfo ExecuteRuleSetActionInfo { get; private set; }
		public ExecuteRuleSetActionInfoArgumentsCollection(ExecuteRuleSetActionInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			ExecuteRuleSetActionInfo = parentInfo;
		}

		public ReadOnlyExecuteRuleSetActionInfoArgumentsCollection ReadOnly
		{
			get
			{
				// Built lazily and reused until the next change clears it.
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyExecuteRuleSetActionInfoArgumentsCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			// Marks the parent as having arguments; this override only ever sets the flag to true.
			ExecuteRuleSetActionInfo.Arguments_HasMembers = true;
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ExecuteRuleSetActionInfo : ActionInfo, IExecuteRuleSetActionInfo
	{
		//private
		private ExecuteRuleSetActionInfoArgumentsCollection _arguments;
		
		//protected
		protected override void Initialize()
		{
			base.Initialize();
			// Created after base initialization; Arguments is null until Initialize has run.
			_arguments = new ExecuteRuleSetActionInfoArgumentsCollection(this);
		}
		//abstract
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Action is the built eval, so dependencies flow through it and through each
			// argument's parameter usage.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Action);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Arguments.Cast< IInfo>());

		}

		IEvalInfo IExecuteRuleSetActionInfo.Action => Action; 

		public EvalInfo Action { get; set; }

		/// <summary>
		/// Raw target formula from the loader; the loader never stores an empty one, but Build
		/// still checks for it.
		/// </summary>
		public string TargetRuleSetExpression { get; set; }

		public ExecuteRuleSetActionInfoArgumentsCollection Arguments => _arguments;

		public bool Arguments_HasMembers { get; set; }
        
		/// <summary>
		/// Set during Build from the target eval's result context.
		/// </summary>
		public RuleSetInfo TargetRuleSetInfo { get; set; }

		protected override string GetIconName() { return "ExecuteRuleSet"; }

		public override IEnumerable<LogicDebugItem> GetLogicDebugItems()
		{
			// Union rather than Concat drops any item equal to one already in the base list.
			return base.GetLogicDebugItems().Union(new[] { new LogicDebugItem("Action", Action) });
		}

		/// <summary>
		/// Sets the function id, resolves the target, associates the arguments with parameters,
		/// then builds the argument values. Action receives either an error-raising eval or the
		/// execute eval. It stays as it was only when parameter association fails.
		/// </summary>
		protected override void Build(IxbeLix.Repository.Infos.Builders.BuildEngine engine, IxbeLix.Repository.Infos.Builders.BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

            this.FunctionId = FunctionIds.ExecuteRuleSetActionFunction;

			// A blank target becomes an error-raising eval in Action, so evaluation reports the
			// authoring error.
			if (string.IsNullOrEmpty(TargetRuleSetExpression))
			{
				var error = engine.RecordAuthoringError(this, "Target", new BuildException(AuthoringErrorMessages.Factory.PropertyIsBlank("Target")));
				this.Action = engine.BuildEvalToRaiseAuthoringError(error);
				return;
			}

			// A name matching an independent rule set is built against that rule set's own schema
			// with the fixed expression "Rules". Otherwise the formula is parsed in this action's
			// own context.
			var independentRuleSet = engine.RuleAppInfo.GetIndependentRuleSetByName(TargetRuleSetExpression);
			var assignableTargetEval = independentRuleSet != null
				? engine.BuildEvalInfoToExplicitRulesetWithErrorCheck(taskFrame, this, "Target", EvalSchemaContext.New(independentRuleSet), "Rules")
				: engine.BuildEvalInfoToExplicitRulesetWithErrorCheck(taskFrame, this, "Target", EvalSchemaContext.NewFromSource(this), TargetRuleSetExpression);

			//short-circuit for authoring errors
			if (assignableTargetEval is AuthoringErrorEvalInfo)
			{
				// The error eval itself becomes Action.
				this.Action = assignableTargetEval;
				return;
			}

			var assignableRuleSetInfo = assignableTargetEval.ResultContext.ToRuleSetInfo();
			this.TargetRuleSetInfo = assignableRuleSetInfo;

			// The execute eval receives both the independent container, which is null for
			// expression targets, and the resolved rule set.
			ExecuteRuleSetEvalInfo executeRuleSetInfo = engine.BuildEvalToExecuteRuleSet(assignableTargetEval);
			executeRuleSetInfo.IndependentRulesetContainerInfo = independentRuleSet;
			executeRuleSetInfo.TargetRuleSetInfo = assignableRuleSetInfo;

			// Association sets each argument's ParameterInfo, which BuildArgumentValueEvals reads.
			// On failure the errors are already recorded.
			if (!EnsureAssociateTargetRuleSetParameterInfos(engine, this, assignableRuleSetInfo, this.Arguments))
				return;

			BuildArgumentValueEvals(engine, taskFrame, this, EvalSchemaContext.NewFromSource(this), executeRuleSetInfo, this.Arguments);

			this.Action = executeRuleSetInfo;
		}

		/// <summary>
		/// Adds one argument value to the execute eval for each argument, in the order given,
		/// copying the name and ordinal. Each argument's ParameterInfo must already be set, because
		/// it is read for AutoCreate, type and name.
		/// </summary>
		public static void BuildArgumentValueEvals(IxbeLix.Repository.Infos.Builders.BuildEngine engine, IxbeLix.Repository.Infos.Builders.BuildTaskFrame taskFrame,
			IxbeLix.Repository.Infos.Builders.IBuildErrorOwner defOwner,
			EvalSchemaContext schemaContext,
			ExecuteRuleSetEvalInfo executeRuleSetInfo,
			IEnumerable<ExecuteRuleSetArgumentInfo> arguments)
		{
			foreach (var argumentInfo in arguments)
			{
				var argValueInfo = executeRuleSetInfo.ArgumentValues.AddNew();
				argValueInfo.Name = argumentInfo.ArgumentName;
				argValueInfo.OrdinalIndex = argumentInfo.ArgumentIndex;
				// A missing formula is allowed only for parameters marked AutoCreate. Those get no
				// ValueEvalInfo, and every other parameter gets an error-raising eval.
				if (string.IsNullOrEmpty(argumentInfo.SourceExpression))
				{
					if (!argumentInfo.ParameterInfo.AutoCreate)
					{
						var error = engine.RecordAuthoringError(defOwner, "Arguments", AuthoringErrorMessages.Factory.TargetRulesetParameterExpressionIsRequired(argValueInfo.Name));
						argValueInfo.ValueEvalInfo = engine.BuildEvalToRaiseAuthoringError(error);
					}

					continue;
				}

				argValueInfo.ValueEvalInfo = engine.BuildEvalInfoForAssignableValueWithErrorCheck(taskFrame, defOwner, argValueInfo.Name, schemaContext, argumentInfo.SourceExpression);
				// The build already recorded the error, so no type check follows.
				if (argValueInfo.ValueEvalInfo.HasAuthoringError)
					continue;

				// When the parameter's type cannot take the value's result type, the compiled eval
				// is replaced with an error-raising eval.
				if (!argumentInfo.ParameterInfo.DataType.SupportsAssignmentFrom(argValueInfo.ValueEvalInfo.ResultDataType))
				{
					var error = engine.RecordAuthoringError(defOwner, "Arguments", AuthoringErrorMessages.Factory.ArgumentExpressionDoesNotSupportConversionToParameterType(argumentInfo.SourceExpression, argumentInfo.ArgumentName, argumentInfo.ParameterInfo.DataType.Name));
					argValueInfo.ValueEvalInfo = engine.BuildEvalToRaiseAuthoringError(error);
				}
			}
		}

        /// <summary>
        /// Matches arguments to the target's parameters by exact, case-sensitive name. For example,
        /// with parameters A and B and arguments A and C, A gets its ParameterInfo, B is reported
        /// missing, C is reported unexpected, and the method returns false. Matched arguments keep
        /// their ParameterInfo even when the method fails.
        /// </summary>
        internal static bool EnsureAssociateTargetRuleSetParameterInfos(IxbeLix.Repository.Infos.Builders.BuildEngine engine, IxbeLix.Repository.Infos.Builders.IBuildErrorOwner owningInfo,
            RuleSetInfo targetInfo, IEnumerable<ExecuteRuleSetArgumentInfo> sourceArguments)
        {
            // A copy is taken so that the source sequence is enumerated into one fixed list for
            // both passes.
            var workingArgumentCollection = new List<ExecuteRuleSetArgumentInfo>(sourceArguments);
            var missingRulesetParameterInfos = new List<RuleSetParameterInfo>();
            var unexpectedExecuteRuleSetArgs = new List<ExecuteRuleSetArgumentInfo>();

            // loop through rule set parameters and scan for existence of required args - validate as we go
            foreach (RuleSetParameterInfo rulesetParmInfo in targetInfo.Parameters)
            {
                // First pass: every parameter must have at least one argument with the same name.
                if (!workingArgumentCollection.Any(argInfo => argInfo.ArgumentName == rulesetParmInfo.Name))
                {
                    missingRulesetParameterInfos.Add(rulesetParmInfo);
                }
            }

            // loop through the working collection of args and call-out any required associations and record any invalid arg names
            foreach (ExecuteRuleSetArgumentInfo executeRulesetArg in workingArgumentCollection)
            {
                // Second pass: every argument must name an existing parameter.
                RuleSetParameterInfo parmInfo = targetInfo.Parameters.FirstOrDefault(Info => Info.Name == executeRulesetArg.ArgumentName);
                if (parmInfo == null)
                {
                    unexpectedExecuteRuleSetArgs.Add(executeRulesetArg);
                    continue;
                }

                executeRulesetArg.ParameterInfo = parmInfo;
            }

            // if issues found on either end of the spectrum handle and bail-out
            if ((missingRulesetParameterInfos.Count > 0)
                || (unexpectedExecuteRuleSetArgs.Count > 0))
            {
                // notify on any missing args
                foreach (RuleSetParameterInfo info in missingRulesetParameterInfos)
                {
                    // All missing-parameter errors are recorded before the unexpected-name errors.
                    engine.RecordAuthoringError(owningInfo, "Arguments",
                        AuthoringErrorMessages.Factory.ExpectedParameterWasNotSpecified(info.Name));
                }

                // notify on any invalid arg names specified on exec rule set action
                foreach (ExecuteRuleSetArgumentInfo unexpectedExecuteRuleSetArg in unexpectedExecuteRuleSetArgs)
                {
                    engine.RecordAuthoringError(owningInfo, "Arguments",
                        AuthoringErrorMessages.Factory.ArgumentNameDoesNotMatchAnyExpectedParameter(unexpectedExecuteRuleSetArg.ArgumentName));
                }

                // Callers stop building on false; ParameterInfo may still be null for unmatched
                // arguments.
                return false;
            }

            foreach (ExecuteRuleSetArgumentInfo unexpectedExecuteRuleSetArg in workingArgumentCollection)
            {
                unexpectedExecuteRuleSetArgs.Add(unexpectedExecuteRuleSetArg);
            }

            return true;
        }

		public override string ToString()
		{
			// The target formula is appended after "->" as a rendered ExecuteRuleset call.
			return base.ToString() + "->" + FunctionEvalInfo.RenderToFunctionString("ExecuteRuleset", TargetRuleSetExpression);
		}

		public override bool ContainsChildLogic
		{
			// Always true for this action type.
			get { return true; }
		}

		/// <summary>
		/// The frame's value becomes the event value, and the single ComposedAction detail expands
		/// the nested Action trace.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
									infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ExecuteRuleSetAction, null, frame.Value, false, languageRuleDefId, legacyDecisionTableDefId),
									frame,
									infoResolver,
									languageRuleDefId, false, true,
									new[] { new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction) });
		}

        internal class ExecuteActionDefLoader
        {
            /// <summary>
            /// The info is created only after the under-optimized check and the non-empty target
            /// check pass.
            /// </summary>
            public static void LoadExecuteRuleSetActionDef(IxbeLix.Repository.Infos.Loaders.LogicDefLoadContext loadContext, ExecuteActionDef actionDef)
            {
                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
                {
                    return;
                }

                // A null Target becomes an empty string, so the next check catches both a missing
                // and a blank target.
                var targetExpression = "";
                if (actionDef.Target != null)
                {
                    targetExpression = actionDef.Target.BuildFormattedRuleFormula();
                }

                if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_NonIsNullOrEmptyProperty(actionDef, "Target", targetExpression))
                {
                    return;
                }

                var actionInfo = loadContext.AddChildInfo<ExecuteRuleSetActionInfo>(actionDef);

                actionInfo.TargetRuleSetExpression = targetExpression;

                // With no parameter values, the action gets no arguments, and Build then reports
                // every target parameter as missing.
                if (actionDef.ParameterValues != null)
                {
                    LoadArgumentSourceExpressions(() => actionInfo.Arguments.AddNew(), actionDef.ParameterValues);
                }
            }

            /// <summary>
            /// Takes a factory so that the same loader can fill any argument collection.
            /// ArgumentIndex is the zero-based position in the definition list. For example, X with
            /// a value and Y without one give X index 0 with a formula and Y index 1 with no
            /// formula, and Y is accepted at build time only when its parameter is AutoCreate.
            /// </summary>
            public static void LoadArgumentSourceExpressions(Func<ExecuteRuleSetArgumentInfo> addArgumentInfo, ExecuteActionParamDefCollection argumentDefs)
            {
                if (argumentDefs != null && argumentDefs.Count > 0)
                {
                    var ndx = 0;
                    foreach (var argument in argumentDefs)
                    {
                        var argumentActionInfo = addArgumentInfo();
                        argumentActionInfo.ArgumentName = argument.Name;
                        argumentActionInfo.ArgumentIndex = ndx;

                        // A null ArgValue leaves SourceExpression unset, which
                        // BuildArgumentValueEvals treats as an empty formula.
                        if (argument.ArgValue != null)
                        {
                            argumentActionInfo.SourceExpression = argument.ArgValue.BuildFormattedRuleFormula();
                        }

                        ndx++;
                    }
                }
            }
        }
	}
}
