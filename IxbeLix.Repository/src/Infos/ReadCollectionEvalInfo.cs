/*
 * Describes reading a collection: a source collection evaluation, an optional member filter,
 * per-member actions, and several stack and lookup keys, of which only SourceMemberStackKey is
 * rendered. Its usages mark the source, the filter and each action as consumed. When tracing,
 * source and filter frames become evaluations on the caller's event. Each member action's own
 * trace is merged into that same event rather than emitted as a separate one. The action
 * collection keeps PerMemberActions_HasMembers set and exposes a cached read-only snapshot through
 * the interface.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos {
	[GenerateInfoClass]
	internal class ReadCollectionEvalInfo : EvalInfo, IReadCollectionEvalInfo, ITraceEvaluationInfo {
		private ReadCollectionEvalInfoPerMemberActionsCollection _perMemberActions;

		protected override void Initialize() {
			base.Initialize();
			_perMemberActions = new ReadCollectionEvalInfoPerMemberActionsCollection(this);
		}
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceCollectionEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, MemberFilter);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, PerMemberActions.Cast<IInfo>());
		}

		IEvalInfo IReadCollectionEvalInfo.SourceCollectionEval => SourceCollectionEval;
		IEvalInfo IReadCollectionEvalInfo.MemberFilter => MemberFilter;
		IReadCollectionEvalInfoPerMemberActionsCollection IReadCollectionEvalInfo.PerMemberActions => PerMemberActions.ReadOnly;

		public EvalInfo SourceCollectionEval { get; set; }
		public EvalInfo MemberFilter { get; set; }
		public ReadCollectionEvalInfoPerMemberActionsCollection PerMemberActions => _perMemberActions;
		public bool PerMemberActions_HasMembers { get; set; }
		public string SourceMemberStackKey { get; set; }
		public string SourceCollectionStackKey { get; set; }
		public string ExistingContainerLookupKey { get; set; }

		public override string ExpressionSyntax {
			get {
				var source = SourceCollectionEval;
				var key = SourceMemberStackKey;

				// With no filter, the rendered text reads "No Filter" in its place.
				var filter = "No Filter";
				if (MemberFilter != null)
				{
					filter = FunctionEvalInfo.RenderToFunctionString("MemberFilter", MemberFilter);
				}

				var actions = FunctionEvalInfo.RenderToFunctionString("PerMemberActions", PerMemberActions);

				return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, source, key, filter, actions);
			}
		}

		#region ITraceEvaluationInfo
		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId) {
			// Child frames are copied to an array once. Non-argument frames are kept for the final
			// set, and argument frames whose names match no case are dropped.
			var childFrames = frame.GetNonPassthroughChildFrames().ToArray();
			var passThroughChildFrames = new List<ITraceFrame>();

			foreach (var childFrame in childFrames) {
				if (childFrame.ActivityType == TraceActivityType.EvaluateFunctionArgument) {
					if (LogicInfoArgument.SourceCollection.EqualsName(childFrame.Name)) {
						// Nested events are parented to traceEvent.ParentEventId, not to the
						// parentEventId argument.
						foreach (var f in GenerateNestedCalculationTraceEvents(traceEvent.ParentEventId, childFrame, infoResolver, languageRuleDefId)) {
							yield return f;
						}
						traceEvent.AddEvaluation(TraceLiterals.SourceCollection, childFrame, infoResolver);
					}
					else if (childFrame.Name == InstrumentationPayloadNames.Filter.ToString()) {
						var filterFrame = childFrame.ChildFrames.FirstOrDefault(f => LogicInfoArgument.Filter.EqualsName(f.Name));
						if (filterFrame != null) {
							foreach (var f in GenerateNestedCalculationTraceEvents(traceEvent.ParentEventId, filterFrame, infoResolver, languageRuleDefId)) {
								yield return f;
							}
							traceEvent.AddEvaluation(TraceLiterals.Filter, filterFrame, infoResolver);
						}
					}
					else if (LogicInfoArgument.MemberAction.EqualsName(childFrame.Name) && childFrame.TryFindEvaluateFunctionFrame(out var evaluateFunctionFrame)) {
						if (infoResolver.ResolveInfo(evaluateFunctionFrame.StateValueId) is ITraceEvaluationInfo info) {
							// The same traceEvent is passed down. Sets returned for it contribute
							// their frames to this event, and sets for any other event are yielded
							// unchanged, which flattens each action's detail into the read's own
							// event.
							foreach (var s in info.GenerateTraceEvaluation(traceEvent.ParentEventId, evaluateFunctionFrame, infoResolver, traceEvent, languageRuleDefId)) {
								if (s.TraceEvent == traceEvent) {
									passThroughChildFrames.AddRange(s.ChildFrames);
								}
								else {
									yield return s;
								}
							}
						}
					}
				}
				else {
					passThroughChildFrames.Add(childFrame);
				}
			}

			// The last set yielded pairs the caller's event with all kept and merged frames.
			yield return new TraceEventFrameSet(traceEvent, passThroughChildFrames);
		}
		#endregion

		private static class TraceLiterals {
			public const string SourceCollection = "Source Collection";
			public const string Filter = "Filter";
		}
	}

	internal class ReadOnlyReadCollectionEvalInfoPerMemberActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IReadCollectionEvalInfoPerMemberActionsCollection {
		internal ReadOnlyReadCollectionEvalInfoPerMemberActionsCollection(List<IEvalInfo> inner) : base(inner) {
		}
	}

	internal class ReadCollectionEvalInfoPerMemberActionsCollection : InfoCollection<EvalInfo, IEvalInfo> {
		private ReadOnlyReadCollectionEvalInfoPerMemberActionsCollection _readOnlyCopy;

		public ReadCollectionEvalInfoPerMemberActionsCollection(ReadCollectionEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			ReadCollectionEvalInfo = parentInfo;
		}

		public ReadCollectionEvalInfo ReadCollectionEvalInfo { get; private set; }

		public ReadOnlyReadCollectionEvalInfoPerMemberActionsCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyReadCollectionEvalInfoPerMemberActionsCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// The flag is only ever set to true here. The snapshot is discarded so that ReadOnly
			// rebuilds it.
			ReadCollectionEvalInfo.PerMemberActions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
