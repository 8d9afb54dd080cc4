/*
 * Defines the action that stops rule execution. The loader creates it and copies the halt-all flag
 * and the message formula text from the authored def. Build then compiles that text into
 * MessageEvalInfo and sets a Boolean result type. AppendInfoUsages and the trace configuration
 * both rely on MessageEvalInfo, so they reflect the message only after Build has run.
 */
#region Using Directives

using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;

#endregion

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Halts rule execution, either fully or only the current rule set, as chosen by
    /// HaltAllExecution, reporting a message built from an expression.
    /// </summary>
    internal class HaltExecutionActionInfo : ActionInfo, IHaltExecutionActionInfo
    {
		#region Constructors

		protected override void Initialize()
		{
			base.Initialize();
		}

		#endregion

		#region Info Support Methods

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			// The message eval is the only usage this action adds beyond the base ones.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MessageEvalInfo);
		}

		#endregion

		#region IHaltExecutionActionInfo implementation
		/// <summary>
		/// Interface callers get the same eval instance, exposed through the narrower IEvalInfo
		/// type.
		/// </summary>
		IEvalInfo IHaltExecutionActionInfo.MessageEvalInfo => MessageEvalInfo;

		/// <summary>
		/// Set by the loader from the def's HaltAllRuleExecution and traced as the "Halt All"
		/// attribute.
		/// </summary>
		public bool HaltAllExecution { get; set; }
        public string MessageSourceExpression { get; set; }
        public EvalInfo MessageEvalInfo { get; set; }
        #endregion

        #region Info Display Properties

        protected override string GetIconName()
            { return "Halt"; }

        #endregion

        #region Build Support Methods

        protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
        {
            base.Build(engine, taskFrame);

            FunctionId = FunctionIds.HaltExecutionActionFunction;
            DataType = engine.DataTypes.Boolean;
			// The message is built with no error check, so build failures in the message
			// expression surface through the engine.
			var msgEvalInfo = engine.BuildEvalInfo(taskFrame, this, MessageSourceExpression);
			// Assigned unconditionally, so a rebuild replaces any earlier message eval.
			MessageEvalInfo = msgEvalInfo;
		}

        #endregion

        #region GenerateTraceEvent
        
		/// <summary>
		/// The message entry's callback copies the evaluated message frame's result onto the halt
		/// trace event's Result.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = new []
		{
			new EvaluationDetailConfig(LogicInfoArgument.HaltAll, EvaluationDetailType.Attribute, TraceLiterals.HaltAll),
			new EvaluationDetailConfig(LogicInfoArgument.Message, EvaluationDetailType.Evaluation, TraceLiterals.Message, (parentTraceEvent, messageFrame) => parentTraceEvent.Result = messageFrame.Result)
		};

		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver,
			Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// The frame's value is passed into the trace event as the event's value argument.
			var haltTraceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.HaltRuleSetAction, null, frame.Value, false, languageRuleDefId, legacyDecisionTableDefId);
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(haltTraceEvent, frame, infoResolver, languageRuleDefId, false, true, EvaluationDetailConfigs);
		}
		#endregion
		#region IEvalInfo support properties

		/// <summary>
		/// Only the message argument uses the alternative concatenation syntax.
		/// </summary>
		public override bool UsesAlternativeConcatSyntaxInArgument(IEvalInfo info)
		{
			// Reference equality, so only this exact eval instance matches, not an equivalent one.
			return ReferenceEquals(info, MessageEvalInfo);
		}

		#endregion

		internal class HaltRuleSetActionDefLoader
        {
			/// <summary>
			/// No authoring checks are made here, so every def yields an info even when its message
			/// text is blank.
			/// </summary>
			public static HaltExecutionActionInfo LoadHaltRuleSetActionDef(LogicDefLoadContext loadContext, HaltRuleSetActionDef actionDef)
            {
				var haltRuleSetAction = loadContext.AddChildInfo<HaltExecutionActionInfo>(actionDef);
				// FunctionId is also set by Build; it is set here as well so it exists before the
				// action is built.
				haltRuleSetAction.FunctionId = FunctionIds.HaltExecutionActionFunction;
				haltRuleSetAction.HaltAllExecution = actionDef.HaltAllRuleExecution;
				// Only the formatted formula text is stored here; it is compiled into
				// MessageEvalInfo in Build.
				haltRuleSetAction.MessageSourceExpression = actionDef.MessageText.BuildFormattedRuleFormula();
				return haltRuleSetAction;
            }
        }

        private static class TraceLiterals
        {
			public const string Message = "Message";
			public const string HaltAll = "Halt All";
		}
	}
}
