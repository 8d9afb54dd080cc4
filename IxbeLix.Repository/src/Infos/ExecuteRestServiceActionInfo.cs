/*
 * Models a rule action that calls a REST operation. The loader checks an action definition against
 * the resolved REST operation, creates the action info with one input-value info per supplied
 * argument, and stores the raw formulas. Build later compiles the return-value target and each
 * input formula into eval infos within one schema context. The writable input collection caches a
 * read-only wrapper, which the interface exposes; every change drops that cache and sets the
 * parent's members flag. GenerateTraceEvent turns runtime trace frames into labelled details from
 * a static config table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	//readonly collections
	internal class ReadOnlyExecuteRestServiceActionInfoInputValuesCollection
			: ReadOnlyInfoCollection<IExecuteRestServiceActionInputInfo>, IExecuteRestServiceActionInfoInputValuesCollection
	{
		/// <summary>
		/// Wraps the list produced by the writable collection's ToReadOnlyList; instances are
		/// created only by the ReadOnly getter below.
		/// </summary>
		internal ReadOnlyExecuteRestServiceActionInfoInputValuesCollection(List<IExecuteRestServiceActionInputInfo> inner)
				: base(inner) { }
	}

	//writable collections
	internal class ExecuteRestServiceActionInfoInputValuesCollection : InfoCollection<ExecuteRestServiceActionInputValueInfo, IExecuteRestServiceActionInputInfo>
	{
		/// <summary>
		/// Cached wrapper handed out through the interface; null means it must be rebuilt on the
		/// next ReadOnly access.
		/// </summary>
		private ReadOnlyExecuteRestServiceActionInfoInputValuesCollection _readOnlyCopy;
		public ExecuteRestServiceActionInfo ExecuteRestServiceActionInfo { get; private set; }
		/// <summary>
		/// Keeps the parent so that change notifications can set its InputValues_HasMembers flag.
		/// </summary>
		public ExecuteRestServiceActionInfoInputValuesCollection(ExecuteRestServiceActionInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			ExecuteRestServiceActionInfo = parentInfo;
		}

		public ReadOnlyExecuteRestServiceActionInfoInputValuesCollection ReadOnly
		{
			get
			{
				// The wrapper is built lazily, so repeated reads between changes return the same
				// instance.
				if (this._readOnlyCopy == null)
				{
					this._readOnlyCopy = new ReadOnlyExecuteRestServiceActionInfoInputValuesCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}

		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			// Any change marks the parent as having members; this override only ever sets the flag
			// to true.
			ExecuteRestServiceActionInfo.InputValues_HasMembers = true;
			// Dropping the cache here stops ReadOnly from returning a wrapper built over earlier
			// contents.
			this._readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	/// <summary>
	/// The input collection is created in Initialize, so InputValues is null until Initialize has
	/// run.
	/// </summary>
	internal class ExecuteRestServiceActionInfo : ActionInfo, IExecuteRestServiceActionInfo
	{
		//private
		private ExecuteRestServiceActionInfoInputValuesCollection _inputValues;
		//protected
		protected override void Initialize()
		{
			base.Initialize();
			// Created after base initialization because the collection's constructor reads this
			// info's Provider.
			_inputValues = new ExecuteRestServiceActionInfoInputValuesCollection(this);
		}
		//abstract
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// Adds dependency edges: this action consumes the operation and every input value
			// info, and updates the target eval, which is null when no return assignment was
			// given.
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, RestOperation);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputValues.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, AssignReturnValueTargetEval);
            infoUsageTable.AddUsage(this, InfoUsageType.Consumes, InputValues.Cast<IInfo>());
        }

	#region IExecuteResetServiceActionInfo members
		IEvalInfo IExecuteRestServiceActionInfo.AssignReturnValueTargetEval => AssignReturnValueTargetEval;
		/// <summary>
		/// Interface callers get the cached read-only wrapper rather than the writable collection.
		/// </summary>
		IExecuteRestServiceActionInfoInputValuesCollection IExecuteRestServiceActionInfo.InputValues => InputValues.ReadOnly;
        #endregion IExecuteResetServiceActionInfo members

        /// <summary>
        /// Raw target formula from the loader; when it is null or empty, Build sets
        /// AssignReturnValueTargetEval to null.
        /// </summary>
        public string AssignReturnValueTargetSourceExpression { get; set; }

        public EvalInfo AssignReturnValueTargetEval { get; set; }

        public RestOperationInfo RestOperation { get; set; }

        public ExecuteRestServiceActionInfoInputValuesCollection InputValues => _inputValues;
        
        public bool InputValues_HasMembers { get; set; }
        
		protected override string GetIconName() { return "ExecuteWebService"; }

		/// <summary>
		/// Sets a Boolean result type and the REST function id, then builds the optional target and
		/// then every input. An unresolvable or non-assignable target makes Build return early, so
		/// the inputs are not rebuilt and AssignReturnValueTargetEval keeps its earlier value. Any
		/// BuildException is recorded against the whole action rather than a property.
		/// </summary>
		protected override void Build(IxbeLix.Repository.Infos.Builders.BuildEngine engine, IxbeLix.Repository.Infos.Builders.BuildTaskFrame taskFrame)
		{
            try
            {
                base.Build(engine, taskFrame);

                // The action evaluates to a Boolean no matter what the operation returns.
                DataType = engine.DataTypes.Boolean;

                FunctionId = FunctionIds.ExecuteRestServiceActionFunction;

                // One context built from this action is shared by the target and all input
                // formulas.
                EvalSchemaContext schemaContext = EvalSchemaContext.NewFromSource(this);

                if (!string.IsNullOrEmpty(this.AssignReturnValueTargetSourceExpression))
                {
                    EvalInfo assignReturnTargetEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "AssignReturnTarget", schemaContext, AssignReturnValueTargetSourceExpression);
                    // Returning here skips the input builds below as well.
                    if (assignReturnTargetEval.HasAuthoringError)
                        return;

                    // Only an expression that resolves to a value can receive the return value;
                    // anything else records a Target error.
                    if (!assignReturnTargetEval.ResultContext.IsValueInfo)
                    {
                        engine.RecordAuthoringError(this, "Target",
                            AuthoringErrorMessages.Factory.TargetExpressionDoesNotSupportAssignment(AssignReturnValueTargetSourceExpression));
                        return;
                    }

                    ValueInfo assignReturnTargetValueInfo = assignReturnTargetEval.ResultContext.ToValueInfo();
                    // Primitive collections are rejected as targets, but this branch does not
                    // return: the error is recorded, the eval is still stored, and the inputs are
                    // still built.
                    if (assignReturnTargetValueInfo.DataType.IsCollection && assignReturnTargetValueInfo.DataType.ToCollectionInfo().MapsToPrimitiveCollection)
                    {
                        engine.RecordAuthoringError(this, "Target",
                            AuthoringErrorMessages.Factory.UnsupportedAssignmentOfPrimitiveCollectionFromSetValue());
                    }
                    
                    this.AssignReturnValueTargetEval = assignReturnTargetEval;
                }
                else
                {
                    this.AssignReturnValueTargetEval = null;
                }

                // Each input's own name is used as the property label, so build errors point at
                // that input.
                foreach (var inputInfo in this.InputValues)
                {
                    inputInfo.InputValueSourceEvalInfo = 
						engine.BuildEvalInfoWithErrorCheck(taskFrame, this, inputInfo.InputName, schemaContext, inputInfo.InputValueSourceExpression);
                };
            }
            catch (BuildException ex)
            {
                engine.RecordAuthoringError(this, null, ex);
            }

            
        }

		/// <summary>
		/// Creates an ExecuteRestServiceAction trace event with no value and expands its details
		/// from the static config table below.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
										infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ExecuteRestServiceAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId),
										frame,
										infoResolver,
										languageRuleDefId, true, true,
										EvaluationDetailConfig);
		}

		/// <summary>
		/// Labels shown for the trace details of this action.
		/// </summary>
		private static class TraceLiterals
		{
			public const string Uri = "REST Service URI";
			public const string Verb = "Verb";
			public const string ParameterName = "Parameter Name";
			public const string ParameterValue = "Parameter Value";
			public const string Target = "Assign Return To";
			public const string StatusCode = "Status Code";
			public const string ReasonPhrase = "Reason Phrase";
			public const string AuthenticationType = "Authentication Type";
			public const string ContentType = "Content Type";
			public const string RequestHeaders = "Request Headers";
			public const string ResponseHeaders = "Response Headers";
			public const string RequestBody = "Request Body";
			public const string ResponseBody = "Response Body";
			public const string Retries = "Number of Attempts";
		}

		/// <summary>
		/// Eleven Attribute entries followed by three Evaluation entries. Only the URI entry has a
		/// callback, and it copies the frame's Result onto the action's own trace event.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfig = {
			new EvaluationDetailConfig(LogicInfoArgument.Uri, EvaluationDetailType.Attribute,
				TraceLiterals.Uri,
				(parentTraceEvent, traceFrame) => parentTraceEvent.Result = traceFrame.Result),
			new EvaluationDetailConfig(LogicInfoArgument.Verb, EvaluationDetailType.Attribute,
				TraceLiterals.Verb),
			new EvaluationDetailConfig(LogicInfoArgument.StatusCode, EvaluationDetailType.Attribute,
				TraceLiterals.StatusCode),
			new EvaluationDetailConfig(LogicInfoArgument.AuthenticationType, EvaluationDetailType.Attribute, TraceLiterals.AuthenticationType),
			new EvaluationDetailConfig(LogicInfoArgument.ContentType, EvaluationDetailType.Attribute, TraceLiterals.ContentType),
			new EvaluationDetailConfig(LogicInfoArgument.ReasonPhrase, EvaluationDetailType.Attribute, TraceLiterals.ReasonPhrase),
			new EvaluationDetailConfig(LogicInfoArgument.RequestHeaders, EvaluationDetailType.Attribute, TraceLiterals.RequestHeaders),
			new EvaluationDetailConfig(LogicInfoArgument.ResponseHeaders, EvaluationDetailType.Attribute, TraceLiterals.ResponseHeaders),
			new EvaluationDetailConfig(LogicInfoArgument.RequestBody, EvaluationDetailType.Attribute, TraceLiterals.RequestBody),
			new EvaluationDetailConfig(LogicInfoArgument.ResponseBody, EvaluationDetailType.Attribute, TraceLiterals.ResponseBody),
			new EvaluationDetailConfig(LogicInfoArgument.Retries, EvaluationDetailType.Attribute, TraceLiterals.Retries),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterName, EvaluationDetailType.Evaluation, TraceLiterals.ParameterName),
			new EvaluationDetailConfig(LogicInfoArgument.ParameterValue, EvaluationDetailType.Evaluation, TraceLiterals.ParameterValue),
			new EvaluationDetailConfig(LogicInfoArgument.Target, EvaluationDetailType.Evaluation, TraceLiterals.Target)
		};

		internal class ExecuteRestServiceActionDefLoader
		{
			/// <summary>
			/// Runs every check before creating the info. The missing-input and blank-name errors
			/// are all recorded before the single bail-out, so the author sees every problem at
			/// once. A failed under-optimized check returns at once.
			/// </summary>
			public static void LoadExecuteRestServiceActionDef(IxbeLix.Repository.Infos.Loaders.LogicDefLoadContext loadContext, ExecuteRestServiceActionDef actionDef)
			{
				IxbeLix.Repository.Infos.Builders.InfoLoadEngine loadEngine = loadContext.InfoLoadEngine;

                var noAuthoringErrors = true;

				if (!loadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
				{
					return;
				}

				// A failed resolution only clears the flag; the null check below guards the input
				// loop when no operation was found.
				if (!loadEngine.AuthoringErrorCheckers.Ensure_ResolveToRestResource(actionDef, "Resource", actionDef.Operation, out var restOperationInfo))
				{
                    noAuthoringErrors = false;
				}

				if (restOperationInfo != null)
				foreach (var input in restOperationInfo.Inputs)
				{
					// Each operation input needs a definition whose ArgName is an exact,
					// case-sensitive match. For example, with operation inputs "id" and "name" and
					// a single definition "id", one error is recorded for "name" and no info is
					// created. Definitions that match no operation input are not reported here.
					if (actionDef.InputValues.FirstOrDefault(x => x.ArgName == input.Name) == null)
					{
						loadEngine.RecordAuthoringError(actionDef, "InputValues",
							AuthoringErrorMessages.Factory.ExpectedParameterWasNotSpecified(input.Name));
                        noAuthoringErrors = false;
					}
				}

				foreach (var paramValue in actionDef.InputValues)
				{
					if (string.IsNullOrEmpty(paramValue.ArgName))
					{
						loadEngine.RecordAuthoringError(actionDef, "InputValues",
							AuthoringErrorMessages.Factory.NameIsRequired());
                        noAuthoringErrors = false;
					}
				}

                // Any error means no child info is added, so this definition is never built.
                if (!noAuthoringErrors)
                    return;

				var actionInfo = loadContext.AddChildInfo<ExecuteRestServiceActionInfo>(actionDef);

				actionInfo.RestOperation = restOperationInfo;

				// One input info is added per definition, in definition order, with the
				// definition's type resolved to a primitive data type.
				foreach (var parameterValueDef in actionDef.InputValues)
				{
					var inputValueInfo = actionInfo.InputValues.AddNew();
					inputValueInfo.InputName = parameterValueDef.ArgName;
					inputValueInfo.InputType = loadEngine.DataTypes.ResolveToPrimitiveDataType(parameterValueDef.InputType);
					inputValueInfo.InputValueSourceExpression = parameterValueDef.ArgValue.BuildFormattedRuleFormula();
				}

				// An empty formula here makes Build set AssignReturnValueTargetEval to null.
				actionInfo.AssignReturnValueTargetSourceExpression = actionDef.AssignReturnValueToField.BuildFormattedRuleFormula();
            }
        }
	}

	/// <summary>
	/// Function-level eval info that adds the REST operation as a consumed dependency on top of the
	/// base usages.
	/// </summary>
	internal class ExecuteRestServiceEvalInfo : FunctionEvalInfo, IExecuteRestServiceEvalInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, RestOperation);
		}

		public RestOperationInfo RestOperation { get; set; }

		public bool WaitForResponse { get; set; }
	}
}
