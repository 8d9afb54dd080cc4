/*
 * Models a rule action that sends an email and is built in two passes. SendMailActionDefLoader
 * copies the definition's formulas into expression strings, resolves the mail server and adds one
 * attachment per attachment definition. Build then compiles each expression into an EvalInfo. It
 * compiles attachment file names only when every header and body expression compiled without an
 * authoring error. AppendInfoUsages and GenerateTraceEvent read those built EvalInfo objects, and
 * Attachments is usable only after Initialize has created the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxbeLix.Repository.Infos
{
	internal class SendMailActionInfo : ActionInfo, ISendMailActionInfo
	{
		/// <summary>
		/// Stays null until Initialize runs, and the Attachments property returns it as is.
		/// </summary>
		private SendMailActionInfoAttachmentsCollection _attachments;

		/// <summary>
		/// Each entry names an argument that gets its own detail row under the trace event. The
		/// mail server is reported as an attribute; the address, name, subject, message and
		/// attachment arguments are reported as evaluations.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs =
		{
			new EvaluationDetailConfig(LogicInfoArgument.MailServer, EvaluationDetailType.Attribute, TraceLiterals.MailServer),
			new EvaluationDetailConfig(LogicInfoArgument.FromAddress, EvaluationDetailType.Evaluation, TraceLiterals.FromAddress),
			new EvaluationDetailConfig(LogicInfoArgument.FromName, EvaluationDetailType.Evaluation, TraceLiterals.FromName),
			new EvaluationDetailConfig(LogicInfoArgument.ToAddress, EvaluationDetailType.Evaluation, TraceLiterals.ToAddress),
			new EvaluationDetailConfig(LogicInfoArgument.Subject, EvaluationDetailType.Evaluation, TraceLiterals.Subject),
			new EvaluationDetailConfig(LogicInfoArgument.Message, EvaluationDetailType.Evaluation, TraceLiterals.Message),
			new EvaluationDetailConfig(LogicInfoArgument.Attachment, EvaluationDetailType.Evaluation, TraceLiterals.Attachment),
		};

		protected override void Initialize()
		{
			base.Initialize();
			// The collection is given this action as its owner.
			_attachments = new SendMailActionInfoAttachmentsCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			// These usages point at the EvalInfo objects that Build assigns, so they are only
			// meaningful once Build has run.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MailServerInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, FromAddressEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, FromNameEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ToAddressEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SubjectEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MessageEval);
			// The attachments are cast to IInfo so that the whole set can be recorded in one call.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Attachments.Cast<IInfo>());
		}

		IMailServerInfo ISendMailActionInfo.MailServerInfo { get { return MailServerInfo; } }
		IEvalInfo ISendMailActionInfo.FromAddressEval { get { return FromAddressEval; } }
		IEvalInfo ISendMailActionInfo.FromNameEval { get { return FromNameEval; } }
		IEvalInfo ISendMailActionInfo.ToAddressEval { get { return ToAddressEval; } }
		IEvalInfo ISendMailActionInfo.SubjectEval { get { return SubjectEval; } }
		/// <summary>
		/// Interface callers get the collection's ReadOnly form rather than the collection that the
		/// loader adds to.
		/// </summary>
		ISendMailActionInfoAttachmentsCollection ISendMailActionInfo.Attachments { get { return Attachments.ReadOnly; } }
		IEvalInfo ISendMailActionInfo.MessageEval { get { return MessageEval; } }

		public MailServerInfo MailServerInfo { get; set; }
		public string FromAddressExpression { get; set; }
		public EvalInfo FromAddressEval { get; set; }
		public string FromNameExpression { get; set; }
		public EvalInfo FromNameEval { get; set; }
		public string ToAddressExpression { get; set; }
		public EvalInfo ToAddressEval { get; set; }
		public string SubjectExpression { get; set; }
		public EvalInfo SubjectEval { get; set; }
		public bool IsHtml { get; set; }
		public SendMailActionInfoAttachmentsCollection Attachments { get { return _attachments; } }
		public bool Attachments_HasMembers { get; set; }
		public string MessageExpression { get; set; }
		public EvalInfo MessageEval { get; set; }

		protected override string GetIconName()
		{
			return @"SendMail";
		}

		protected override void Build(Builders.BuildEngine engine, Builders.BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);
			DataType = engine.DataTypes.Boolean;
			FunctionId = FunctionIds.SendMailActionFunction;
			// One schema context, sourced from this action, is shared by every expression compiled
			// below, attachments included.
			var schemaContext = EvalSchemaContext.NewFromSource(this);
			// The string passed before the context is the property label used when an authoring
			// error is recorded for that expression.
			FromAddressEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "From", schemaContext, FromAddressExpression);
			FromNameEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "FromName", schemaContext, FromNameExpression);
			ToAddressEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, "To", schemaContext, ToAddressExpression);
			SubjectEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, TraceLiterals.Subject, schemaContext, SubjectExpression);
			MessageEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, TraceLiterals.Message, schemaContext, MessageExpression);
			// If any of the five expressions failed, the method returns before the loop, and no
			// attachment gets its FileNameEval assigned by this build.
			if (FromAddressEval.HasAuthoringError || FromNameEval.HasAuthoringError || ToAddressEval.HasAuthoringError || SubjectEval.HasAuthoringError || MessageEval.HasAuthoringError)
				return;
			foreach (var attachment in Attachments)
			{
				// Every attachment reports errors under the same Attachment label, so errors are
				// not told apart by position.
				attachment.FileNameEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, this, TraceLiterals.Attachment, schemaContext, attachment.FileNameExpression);
			}
		}

		public override IEnumerable<Runtime.Tracing.Events.TraceEventFrameSet> GenerateTraceEvent(int parentEventId, Runtime.Tracing.Frames.ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// The event is created as a SendMailAction with no value. EvaluationDetailConfigs then
			// decides which arguments appear as its details.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(
				infoResolver.CreateTraceEvent(parentEventId, frame, Runtime.Tracing.Frames.TraceActivityType.SendMailAction, null, null, false, languageRuleDefId, legacyDecisionTableDefId),
				frame, infoResolver, languageRuleDefId, false, true,
				EvaluationDetailConfigs
			);
		}

		public override bool UsesAlternativeConcatSyntaxInArgument(IEvalInfo info)
		{
			// Only the message body is treated as using the alternative concatenation syntax; the
			// subject, address and attachment expressions are not.
			return ReferenceEquals(info, MessageEval);
		}

		internal class SendMailActionDefLoader
		{
			public static void LoadSendMailActionDef(Loaders.LogicDefLoadContext loadContext, RuleElements.SendMailActionDef sendMailActionDef)
			{
				var infoLoadEngine = loadContext.InfoLoadEngine;
				// If the action fails the optimization check, no info is created and nothing below
				// runs.
				if (!loadContext.InfoLoadEngine.AuthoringErrorCheckers.Ensure_ActionIsNotUnderOptimized(loadContext, sendMailActionDef))
					return;

				var sendMailActionInfo = loadContext.AddChildInfo<SendMailActionInfo>(sendMailActionDef);
				sendMailActionInfo.FromAddressExpression = sendMailActionDef.From.BuildFormattedRuleFormula();
				sendMailActionInfo.FromNameExpression = sendMailActionDef.FromFriendlyName.BuildFormattedRuleFormula();
				sendMailActionInfo.ToAddressExpression = sendMailActionDef.To.BuildFormattedRuleFormula();
				sendMailActionInfo.IsHtml = sendMailActionDef.IsHtml;
				sendMailActionInfo.SubjectExpression = sendMailActionDef.Subject.BuildFormattedRuleFormula();
				sendMailActionInfo.MessageExpression = sendMailActionDef.Message.BuildFormattedRuleFormula();
				// The mail server is resolved here at load time, unlike the expressions, which
				// stay text until Build.
				sendMailActionInfo.MailServerInfo = infoLoadEngine.ResolveToMailServerEndPoint(infoLoadEngine, sendMailActionDef);

				// Attachments keep the definition's order. Only the formula text is stored here;
				// Build compiles it.
				foreach (var attachmentDef in sendMailActionDef.Attachments)
				{
					var newAttachment = sendMailActionInfo.Attachments.AddNew();
					newAttachment.FileNameExpression = attachmentDef.ArgValue.BuildFormattedRuleFormula();
				}
			}
		}
		
		/// <summary>
		/// Display labels for trace details. Subject, Message and Attachment also serve as error
		/// labels in Build.
		/// </summary>
		private static class TraceLiterals
		{
			public const string MailServer = "Mail Server";
			public const string FromAddress = "From Address";
			public const string FromName = "From Name";
			public const string ToAddress = "To Address";
			public const string Subject = "Subject";
			public const string Message = "Message";
			public const string Attachment = "Attachment";
		}
	}
}
