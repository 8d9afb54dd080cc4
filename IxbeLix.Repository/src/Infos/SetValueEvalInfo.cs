/*
 * Describes assigning the result of a value evaluation to a target evaluation. Its usages record
 * the value as consumed and the target as updated. Values read are gathered from both, so the
 * target counts as read too. Tracing is delegated to the shared helper with a static table that
 * labels the Target and Value argument frames.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	// ReSharper disable once InconsistentNaming
	internal class SetValueEvalInfo : EvalInfo, ISetValueEvalInfo, ITraceEvaluationInfo {
		protected override void Initialize() {
			base.Initialize();
		}
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ValueEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Updates, TargetEvalInfo);
		}

		IEvalInfo ISetValueEvalInfo.TargetEvalInfo => TargetEvalInfo;
		IEvalInfo ISetValueEvalInfo.ValueEvalInfo => ValueEvalInfo;

		public EvalInfo TargetEvalInfo { get; set; }
		public EvalInfo ValueEvalInfo { get; set; }

		public override string ExpressionSyntax {
			get {
				// A missing side renders as "NA". For example, target Total with no value gives
				// "(set Total to NA)".
				string value = ValueEvalInfo?.ToString() ?? "NA";
				string target = TargetEvalInfo?.ToString() ?? "NA";
				return "(set " + target + " to " + value + ")";
			}
		}

		public override IEnumerable<ValueInfo> GetValuesRead() {
			return Union_EvalInfo_GetValuesRead(TargetEvalInfo, ValueEvalInfo);
		}

		#region ITraceEvaluationInfo
		/// <summary>
		/// Each entry maps an argument frame to the label under which its evaluation is added to
		/// the trace event.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = {
			new EvaluationDetailConfig(LogicInfoArgument.Target, EvaluationDetailType.Evaluation, TraceLiterals.Target),
			new EvaluationDetailConfig(LogicInfoArgument.Value, EvaluationDetailType.Evaluation, TraceLiterals.Value),
		};
		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId) {
			return GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}
		#endregion
		
		private static class TraceLiterals {
			public const string Target = "Target";
			public const string Value = "Value";
		}
	}
}
