/*
 * Loads a workflow-starting rule action from its definition and builds it into a Boolean-typed
 * function call. The loader runs an authoring check, adds the info to the tree, stores the timeout
 * and then resolves the workflow by its endpoint name. AppendInfoUsages reports that workflow as
 * consumed. Build only sets the result type and the function id. Trace generation attaches the
 * timeout as an attribute detail.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;


namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Rule action that starts a resolved workflow with an optional timeout in seconds.
	/// </summary>
	internal class ExecuteWorkflowActionInfo :  ActionInfo, IExecuteWorkflowActionInfo
	{
		internal class ExecuteWorkflowActionDefLoader
		{
			public static void LoadExecuteWorkflowActionDef(LogicDefLoadContext loadContext, ExecuteWorkflowActionDef actionDef)
			{
				// When this check fails the method returns before adding anything, so the action
				// gets no info at all.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, actionDef))
					return;

				// The info is added before the workflow is resolved, so a later resolution failure
				// still leaves it in the tree.
				ExecuteWorkflowActionInfo executeWorkflowActionInfo = loadContext.AddChildInfo<ExecuteWorkflowActionInfo>(actionDef);

				// The timeout is stored as whole or fractional seconds, e.g. 90 seconds gives 90;
				// -1 marks that no timeout was set.
				if(actionDef.HasExecutionTimeout)
				{
					executeWorkflowActionInfo.Timeout = Convert.ToDecimal(actionDef.ExecutionTimeout.TotalSeconds);
				} else {
					executeWorkflowActionInfo.Timeout = -1;
				}				

				WorkflowInfo workflowInfo;
				// On failure the info stays in the tree without a WorkflowInfo, so its usage entry
				// then refers to null.
				if(!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ResolveToWorkflowInfo(actionDef, nameof(ExecuteWorkflowActionDef.WorkflowEndPointName), actionDef.WorkflowEndPointName, out workflowInfo))
					return;
				executeWorkflowActionInfo.WorkflowInfo = workflowInfo;
			}
		}

		/// <summary>
		/// Unlike the web service action, there are no mapping collections to create here.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.WorkflowInfo);
		}

		#region IExecuteWorkflowActionInfo Members

		IWorkflowInfo IExecuteWorkflowActionInfo.WorkflowInfo
		{
			get { return this.WorkflowInfo; }
		}

		#endregion
		protected override string GetIconName()
		{
			return "ExecuteWorkflow";
		}

		/// <summary>
		/// No expressions are evaluated for this action; only its Boolean result type and function
		/// id are set.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			this.DataType = engine.DataTypes.Boolean;
			this.FunctionId = FunctionIds.ExecuteWorkflowActionFunction;
		}

		/// <summary>
		/// The timeout argument is the only evaluation detail traced, and it appears under the
		/// "Timeout" label.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new[]
		{	new EvaluationDetailConfig(LogicInfoArgument.Timeout, EvaluationDetailType.Attribute, TraceLiterals.Timeout)
		};

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(
			int parentEventId, 
			ITraceFrame frame, 
			IInfoResolver infoResolver, 
			Guid languageRuleDefId, 
			Guid legacyDecisionTableDefId)
		{
			// The event is created with a null value, and the timeout config adds the only detail.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
					infoResolver.CreateTraceEvent(
						parentEventId, 
						frame, 
						TraceActivityType.ExecuteWorkflowAction,
						null,
						null,
						false,
						languageRuleDefId, 
						legacyDecisionTableDefId), 
					frame, 
					infoResolver, 
					languageRuleDefId, 
					false, 
					true, 
					EvaluationDetailConfigs);
		}

		public decimal Timeout { get; set; }
		public WorkflowInfo WorkflowInfo { get; set; }

		static class TraceLiterals
		{
			public const string Timeout = "Timeout";
		}
	}
}
