/*
 * Describes updating a target collection through a list of actions, with a flag rendered as
 * "Clear" or "Append". Its usages mark the target as updated and each action as consumed. The
 * interface exposes the actions' read-only snapshot rather than the mutable collection. Tracing is
 * delegated to the shared helper. The target collection frame is recorded as a labelled
 * evaluation, and update action frames are handled as composed actions.
 */
namespace IxbeLix.Repository.Infos
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;
	using System.Security;
	using IxbeLix.Repository;
	using IxbeLix.Repository.Infos;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Vocabulary;
		using IxbeLix.Repository.RuleElements;

	using IxbeLix.Runtime.Tracing.Events;
	using IxbeLix.Runtime.Tracing.Frames;
	
	#endregion

	internal partial class UpdateCollectionEvalInfo : EvalInfo, IUpdateCollectionEvalInfo, ITraceEvaluationInfo
	{
		#region Private Fields
		private UpdateCollectionEvalInfoActionsCollection _actions;
		#endregion

		#region Public Properties
		public EvalInfo TargetCollectionEval {
			get;
			set;
		}
	
		
		public bool ClearTargetCollection {
			get;
			set;
		}
	
		public UpdateCollectionEvalInfoActionsCollection Actions {
			get { return _actions; }
		}
	
		public bool Actions_HasMembers {
			get;
			set;
		}
	

	
		public string TargetCollectionStackKey {
			get;
			set;
		}
	
		#endregion

		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
			// The collection is created with this info's Provider, and Actions is null until
			// Initialize has run.
			_actions = new UpdateCollectionEvalInfoActionsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetCollectionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Actions.Cast<IInfo>());
		}
		#endregion
		
		#region Explicit Accessors
		IEvalInfo IUpdateCollectionEvalInfo.TargetCollectionEval
		{
			get { return this.TargetCollectionEval; }
		}

		IUpdateCollectionEvalInfoActionsCollection IUpdateCollectionEvalInfo.Actions
		{
			get { return Actions.ReadOnly; }
		}
		#endregion
		#region Renders Expression Syntax
		
		private static class TraceLiterals
		{
			public const string TargetCollection = @"Target Collection";
		}
				/// <summary>
				/// Update action frames get no label. They are treated as composed actions rather
				/// than single evaluations.
				/// </summary>
				private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
			new EvaluationDetailConfig[] 
				{
					new EvaluationDetailConfig(LogicInfoArgument.TargetCollection, EvaluationDetailType.Evaluation, TraceLiterals.TargetCollection),
					new EvaluationDetailConfig(LogicInfoArgument.UpdateAction, EvaluationDetailType.ComposedAction)
				};

				public override string ExpressionSyntax
		{
			get
			{
				EvalInfo targetCollectionEval =  TargetCollectionEval;
				string targetCollectionStackKey =  TargetCollectionStackKey;
				// True renders "Clear" and false renders "Append", and the result becomes the
				// third argument of the function string.
				string clearTargetCollectionStr =  ClearTargetCollection ? "Clear" : "Append";
				string actionsStr =  FunctionEvalInfo.RenderToFunctionString("Actions", Actions);
								return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, new object[]{targetCollectionEval,targetCollectionStackKey,clearTargetCollectionStr,actionsStr});
			}
		}
		#endregion

		#region ITraceEvaluationInfo Implementation

		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId)
		{
			// Uses the shared helper with the same two flags as SetValueEvalInfo and differs only
			// in the detail table.
			return GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}

		#endregion
	}
}
