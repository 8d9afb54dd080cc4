/*
 * An evaluation info carrying a context stack key, an evaluation for the stack value and a
 * collection of action evaluations. It reports the stack value and every action as consumed
 * usages. It renders as a UsingStackValue function call and produces trace details for the target
 * and the composed actions. The static factory creates the info through the engine, sets its
 * function id, syntax, key and value, and gives it the Null result type.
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

	internal class UsingStackValueEvalInfo : EvalInfo, IUsingStackValueEvalInfo, ITraceEvaluationInfo
	{
		#region Private Fields
		private UsingStackValueEvalInfoActionsCollection _actions;
		#endregion

		#region Public Properties
		
		public string ContextStackKey {
			get;
			set;
		}
	

	
		public EvalInfo ContextStackValue {
			get;
			set;
		}
	

	
		public UsingStackValueEvalInfoActionsCollection Actions {
			get { return _actions; }
		}
	
		public bool Actions_HasMembers {
			get;
			set;
		}
	
		#endregion

		#region Explicit IInfoMethods
		protected override void Initialize()
		{
			base.Initialize();
			// Created in Initialize because the collection reads Provider, which is only set just
			// before this runs.
			_actions = new UsingStackValueEvalInfoActionsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// Both the actions and the stack value are recorded as consumed by this evaluation.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Actions.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ContextStackValue);
		}
		#endregion
		
		#region Explicit Accessors
		IEvalInfo IUsingStackValueEvalInfo.ContextStackValue
		{
			get { return this.ContextStackValue; }
		}

		IUsingStackValueEvalInfoActionsCollection IUsingStackValueEvalInfo.Actions
		{
			get { return Actions.ReadOnly; }
		}
		#endregion
		#region Renders Expression Syntax
				/// <summary>
				/// Trace detail layout: the Target argument is traced as an evaluation labelled
				/// "Target", and the UpdateAction argument is traced as a composed action.
				/// </summary>
				private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
			new EvaluationDetailConfig[] 
				{
					new EvaluationDetailConfig(LogicInfoArgument.Target, EvaluationDetailType.Evaluation, TraceLiterals.Target),
					new EvaluationDetailConfig(LogicInfoArgument.UpdateAction, EvaluationDetailType.ComposedAction)
				};

		private static class TraceLiterals
		{
			public const string Target = @"Target";
		}

		public override string ExpressionSyntax
		{
			get
			{
								string actionsStr =  FunctionEvalInfo.RenderToFunctionString("Actions", Actions);
								// With key "Cust", the output is UsingStackValue with the quoted
								// key 'Cust', the value, its result type and the rendered Actions
								// list. ContextStackValue must be set, or reading ResultDataType
								// throws.
								return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, new object[]{"'" + ContextStackKey + "'",ContextStackValue,ContextStackValue.ResultDataType,actionsStr});
			}
		}
		#endregion

		#region ITraceEvaluationInfo Implementation

		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId)
		{
			// Uses the shared trace-detail generator with the static configs above.
			return GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}

		#endregion

		#region Factory Methods

		public static UsingStackValueEvalInfo BuildEvalToUsingStackValueEval(BuildEngine engine, string stackKey, EvalInfo stackValue)
		{
			var info = engine.NewInfo<UsingStackValueEvalInfo>();
			info.FunctionId = FunctionIds.UsingStackValueEvalFunction;
			info.FunctionSyntax = "UsingStackValue";

			info.ContextStackKey = stackKey;
			info.ContextStackValue = stackValue;
			// The info itself reports the Null data type as its result, whatever type the stack
			// value has.
			info.ResultDataType = engine.DataTypes.Null;

			return info;
		}
		#endregion
	}
}
