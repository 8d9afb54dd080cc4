/*
 * Describes a step that runs a target rule set, optionally through an independent rule set
 * container, with named argument values. Its usages report the target as executed, and the
 * container and each argument as consumed. The owned argument collection sets the parent's
 * ArgumentValues_HasMembers flag and drops a cached read-only snapshot on each change. That
 * snapshot is what the interface exposes. When tracing, argument frames are folded into the
 * supplied trace event as evaluations or as an attribute, and other child frames are handed back
 * with that event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	// ReSharper disable once InconsistentNaming
	internal class ExecuteRuleSetEvalInfo : EvalInfo, IExecuteRuleSetEvalInfo, ITraceEvaluationInfo {
		private ExecuteRuleSetEvalInfoArgumentValuesCollection _argumentValues;

		protected override void Initialize() {
			base.Initialize();
			// The collection is built here rather than in a field initializer, and its constructor
			// takes this info's Provider. ArgumentValues stays null until Initialize has run.
			_argumentValues = new ExecuteRuleSetEvalInfoArgumentValuesCollection(this);
		}
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Executes, TargetRuleSetEvalInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, IndependentRulesetContainerInfo);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ArgumentValues.Cast<IInfo>());
		}

		IEvalInfo IExecuteRuleSetEvalInfo.TargetRuleSetEvalInfo => TargetRuleSetEvalInfo;
		IContainerInfo IExecuteRuleSetEvalInfo.IndependentRulesetContainerInfo => IndependentRulesetContainerInfo;
		IExecuteRuleSetEvalInfoArgumentValuesCollection IExecuteRuleSetEvalInfo.ArgumentValues => ArgumentValues.ReadOnly;

		public IRuleSetInfo TargetRuleSetInfo { get; set; }
		public EvalInfo TargetRuleSetEvalInfo { get; set; }
		public ContainerInfo IndependentRulesetContainerInfo { get; set; }
		public ExecuteRuleSetEvalInfoArgumentValuesCollection ArgumentValues => _argumentValues;
		public bool ArgumentValues_HasMembers { get; set; }

		public override string ExpressionSyntax {
			get {
				string s = TargetRuleSetEvalInfo.ToString();
				if (IndependentRulesetContainerInfo != null) {
					// When a container is set, its name replaces the target's text. For example, a
					// container named Pricing renders as "IndependentRuleSet:Pricing".
					s = "IndependentRuleSet:" + IndependentRulesetContainerInfo.Name;
				}
				return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, s, FunctionEvalInfo.RenderToFunctionString("ArgumentValues", ArgumentValues));
			}
		}

		#region ITraceEvaluationInfo
		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId) {
			var childFrames = new List<ITraceFrame>();

			string lastParameterName = null;

			// This is a lazy iterator, so nothing runs until it is enumerated. Frames that are not
			// function arguments are kept for the final set. Argument frames are matched by name
			// and folded into traceEvent, and those matching no case are dropped.
			foreach (var childFrame in frame.GetNonPassthroughChildFrames()) {
				if (childFrame.ActivityType != TraceActivityType.EvaluateFunctionArgument) {
					childFrames.Add(childFrame);
				}
				else if (LogicInfoArgument.IsIndependentRuleSet.EqualsName(childFrame.Name)) {
					// The attribute is added only if none of that name is already present, so a
					// repeated frame leaves the first result in place.
					if (!traceEvent.HasAttributes || !traceEvent.Attributes.Any(attribute => attribute.Name == TraceLiterals.IsIndependent)) {
						traceEvent.AddAttribute(TraceLiterals.IsIndependent, childFrame.Result);
					}
				}
				else if (LogicInfoArgument.TargetRuleSet.EqualsName(childFrame.Name)) {
					foreach (var f in GenerateNestedCalculationTraceEvents(parentEventId, childFrame, infoResolver, languageRuleDefId)) {
						yield return f;
					}
					traceEvent.AddEvaluation(TraceLiterals.TargetRuleSet, childFrame, infoResolver);
				}
				else if (LogicInfoArgument.ParameterName.EqualsName(childFrame.Name)) {
					// Parameters arrive as name/value frame pairs, and this name labels the next
					// value frame. It is never cleared, so frames Name "a", Value 5, Value 7 pass
					// "a" as the label for both values.
					lastParameterName = childFrame.Result;
				}
				else if (LogicInfoArgument.ParameterValue.EqualsName(childFrame.Name) && lastParameterName != null) {
					foreach (var f in GenerateNestedCalculationTraceEvents(parentEventId, childFrame, infoResolver, languageRuleDefId)) {
						yield return f;
					}
					traceEvent.AddEvaluation(lastParameterName, childFrame, infoResolver);
				}
			}

			// The last set yielded pairs the caller's event with the kept non-argument frames.
			yield return new TraceEventFrameSet(traceEvent, childFrames);
		}

		#endregion
		
		private static class TraceLiterals {
			public const string IsIndependent = "Is Independent RuleSet";
			public const string TargetRuleSet = "Target RuleSet";
		}
	}

	internal class ExecuteRuleSetEvalInfoArgumentValuesCollection : InfoCollection<NamedEvalValuePairInfo, INamedEvalValuePairInfo> {
		private ReadOnlyExecuteRuleSetEvalInfoArgumentValuesCollection _readOnlyCopy;

		public ExecuteRuleSetEvalInfoArgumentValuesCollection(ExecuteRuleSetEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			ExecuteRuleSetEvalInfo = parentInfo;
		}

		public ExecuteRuleSetEvalInfo ExecuteRuleSetEvalInfo { get; private set; }

		public ReadOnlyExecuteRuleSetEvalInfoArgumentValuesCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyExecuteRuleSetEvalInfoArgumentValuesCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// The flag is only ever set to true here, even by a change that empties the
			// collection. The snapshot is dropped so that ReadOnly rebuilds it.
			ExecuteRuleSetEvalInfo.ArgumentValues_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
