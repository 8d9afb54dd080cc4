/*
 * Models a rule action that marks a field invalid with a message. The loader stores the message
 * formula, the raw field name and whether the load context allows auto-retraction. Build compiles
 * the message, or falls back to an empty literal when it is blank. It then compiles the target
 * into an element eval and a companion is-invalid eval. When the action is auto-retractable, Build
 * also creates and builds a sibling RetractFieldInvalidActionInfo that points back to this action.
 * In traces, the evaluated message becomes the parent event's result.
 */
using System;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class SetFieldInvalidActionInfo : ActionInfo, ISetFieldInvalidActionInfo, ISupportAutoRetract
	{
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.Field, EvaluationDetailType.Evaluation, TraceLiterals.Field),
			new EvaluationDetailConfig(LogicInfoArgument.Message, EvaluationDetailType.Evaluation, TraceLiterals.Message, (parentTraceEvent, messageFrame) =>
			{
				// Copies the evaluated message onto the SetFieldInvalidAction event, so the event
				// shows the message text as its result.
				parentTraceEvent.Result = messageFrame.Result;
			}),
		};

		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// The message is recorded as consumed, and the target field as invalidated rather than
			// consumed.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MessageEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Invalidates, TargetFieldEvalInfo);
		}

		ILogicInfo ISetFieldInvalidActionInfo.RetractionLogic { get { return RetractionLogic; } }
		IEvalInfo ISetFieldInvalidActionInfo.MessageEvalInfo { get { return MessageEvalInfo; } }
		IEvalInfo ISetFieldInvalidActionInfo.TargetFieldEvalInfo { get { return TargetFieldEvalInfo; } }
		IEvalInfo ISetFieldInvalidActionInfo.TargetIsInvalidFieldEvalInfo { get { return TargetIsInvalidFieldEvalInfo; } }

		public string MessageSourceExpression { get; set; }
		public string TargetFieldSourceExpression { get; set; }
		public bool IsAutoRetractable { get; set; }
		public LogicInfo RetractionLogic { get; set; }
		public EvalInfo MessageEvalInfo { get; set; }
		public EvalInfo TargetFieldEvalInfo { get; set; }
		public EvalInfo TargetIsInvalidFieldEvalInfo { get; set; }
		
		protected override string GetIconName()
		{
			return @"SetFieldInvalid";
		}

		#region ISupportAutoRetract

		ILogicInfo ISupportAutoRetract.RetractionLogic { get { return RetractionLogic; } }

		#endregion

		protected override void Build(Builders.BuildEngine engine, Builders.BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			DataType = engine.DataTypes.Boolean;
			FunctionId = FunctionIds.SetFieldInvalidActionFunction;

			// A null, empty or whitespace-only message such as "   " becomes an empty literal
			// string eval. It is not compiled, so a blank message never produces an authoring
			// error.
			MessageEvalInfo = string.IsNullOrWhiteSpace(MessageSourceExpression)
				? Builders.LiteralStringFunctionBuilder.BuildEvalToEmptyLiteralString(engine)
				: engine.BuildEvalInfoWithErrorCheck(taskFrame, this, TraceLiterals.Message, EvalSchemaContext.NewFromSource(this), MessageSourceExpression);

			try
			{
				// The target uses BuildEvalInfo rather than the error-check variant, so a failure
				// arrives as a BuildException. It is caught below and recorded under "Target".
				var rawTargetFieldEvalInfo = engine.BuildEvalInfo(taskFrame, this, TargetFieldSourceExpression);
				// The is-invalid eval is derived from the raw target eval before either one is
				// wrapped, and this call also ensures that the field's is-invalid info exists.
				var rawTargetIsInvalidFieldEvalInfo = engine.BuildEvalToIsInvalidFieldAndEnsureIsInvalidFieldInfo(rawTargetFieldEvalInfo);
				TargetFieldEvalInfo = engine.BuildEvalToElement(rawTargetFieldEvalInfo);
				TargetIsInvalidFieldEvalInfo = engine.BuildEvalToElement(rawTargetIsInvalidFieldEvalInfo);
			}
			catch (BuildException taa)
			{
				engine.RecordAuthoringError(this, "Target", taa);
				// Returning here means a target that fails to compile never gets retraction logic.
				return;
			}

			// The flag comes from the load context's ChildrenCanAutoRetract, copied by the loader.
			if (IsAutoRetractable)
			{
				// The retraction info is added to the same parent container as this action, so it
				// sits beside it.
				var retractLogic = ParentContainer.Values.AddNew<RetractFieldInvalidActionInfo>();
				retractLogic.LogicDependencyRole = LogicDependencyRole.None;
				retractLogic.ExecutionModel = ExecutionModel.Explicit;
				// The link back lets the retraction logic refer to the mark it undoes. It runs
				// explicitly, has no dependency role, is always active and returns Boolean.
				retractLogic.SourceMarkInvalidActionInfo = this;
				retractLogic.DataType = engine.DataTypes.Boolean;
				retractLogic.ActivationSetting = ActivationSetting.AlwaysActive;
				RetractionLogic = retractLogic;
				// The new info is built at once in the same task frame, so it is ready before this
				// Build returns.
				engine.BuildInfo(taskFrame, RetractionLogic);
			}
		}
		
		public override IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateTraceEvent(int parentEventId, Runtime.Tracing.Frames.ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
				infoResolver.CreateTraceEvent(parentEventId, frame, Runtime.Tracing.Frames.TraceActivityType.SetFieldInvalidAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId),
				frame, infoResolver, languageRuleDefId, false, true,
				 EvaluationDetailConfigs
			);
		}

		public override bool UsesAlternativeConcatSyntaxInArgument(IEvalInfo info)
		{
			// Only the message argument is treated as using the alternative concatenation syntax.
			return ReferenceEquals(info, MessageEvalInfo);
		}

		#region Nested Types

		internal class SetFieldInvalidActionDefLoader
		{
			public static SetFieldInvalidActionInfo LoadSetFieldInvalidActionDef(Loaders.LogicDefLoadContext loadContext, RuleElements.SetFieldInvalidActionDef ruleDef)
			{
				var sfio = loadContext.AddChildInfo<SetFieldInvalidActionInfo>(ruleDef);
				sfio.FunctionId = FunctionIds.SetFieldInvalidActionFunction;
				sfio.MessageSourceExpression = ruleDef.Message.BuildFormattedRuleFormula();
				// The field name is stored as written, not passed through
				// BuildFormattedRuleFormula as the message is.
				sfio.TargetFieldSourceExpression = ruleDef.FieldName;
				sfio.IsAutoRetractable = loadContext.ChildrenCanAutoRetract;
				return sfio;
			}
		}

		private static class TraceLiterals
		{
			public const string Field = @"Field";
			public const string Message = @"Message";
		}

		#endregion
	}
}
