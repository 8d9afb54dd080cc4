/*
 * Models an evaluation that reads an object from a source evaluation under a context stack key and
 * holds two action lists, one named for a non-null result and one for a null result. Initialize
 * builds both action collections with this instance as parent. Each collection's change handler
 * then marks the parent's matching HasMembers flag and drops its cached read-only view, and the
 * explicit interface members hand out that view. AppendInfoUsages records the source and every
 * action as consumed, ExpressionSyntax renders all parts as nested function strings, and the trace
 * entry point passes a fixed argument config to the shared trace generator.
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
	internal class ReadObjectEvalInfo : EvalInfo, IReadObjectEvalInfo, ITraceEvaluationInfo {
		/// <summary>
		/// These stay null until Initialize runs, so NotNullActions and NullActions return null
		/// before that.
		/// </summary>
		private ReadObjectEvalInfoNotNullActionsCollection _notNullActions;
		private ReadObjectEvalInfoNullActionsCollection _nullActions;
		protected override void Initialize() {
			base.Initialize();
			// Both collections need this instance as parent, so they are built only after base
			// initialization.
			_notNullActions = new ReadObjectEvalInfoNotNullActionsCollection(this);
			_nullActions = new ReadObjectEvalInfoNullActionsCollection(this);
		}
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable) {
			base.AppendInfoUsages(infoUsageTable);
			// Cast turns each action into its own IInfo entry for the usage table.
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, NotNullActions.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, NullActions.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceObjectEval);
		}

		IEvalInfo IReadObjectEvalInfo.SourceObjectEval => SourceObjectEval;
		/// <summary>
		/// Interface callers get the cached read-only view, not the mutable collection, so they
		/// cannot change the actions through it.
		/// </summary>
		IReadObjectEvalInfoNotNullActionsCollection IReadObjectEvalInfo.NotNullActions => NotNullActions.ReadOnly;
		IReadObjectEvalInfoNullActionsCollection IReadObjectEvalInfo.NullActions => NullActions.ReadOnly;

		public EvalInfo SourceObjectEval { get; set; }
		public ReadObjectEvalInfoNotNullActionsCollection NotNullActions => _notNullActions;
		/// <summary>
		/// The collection change handler sets this on any change, including a removal that empties
		/// the list, so true means the list was changed, not that it has items.
		/// </summary>
		public bool NotNullActions_HasMembers { get; set; }
		public ReadObjectEvalInfoNullActionsCollection NullActions => _nullActions;
		public bool NullActions_HasMembers { get; set; }
		public string ContextStackKey { get; set; }

		public override string ExpressionSyntax {
			get {
				// A null source renders as "Source:" with nothing after it.
				var source = "Source:" + SourceObjectEval?.ToString();
				// A null key renders as StackKey: ''.
				var key = "StackKey: '" + ContextStackKey + "'";
				// Each action list becomes its own nested function string, and the four parts are
				// then wrapped under FunctionSyntax in the order source, key, actions, null
				// actions.
				var actions = FunctionEvalInfo.RenderToFunctionString("Actions", NotNullActions);
				var nullActions = FunctionEvalInfo.RenderToFunctionString("NullActions", NullActions);
				return FunctionEvalInfo.RenderToFunctionString(FunctionSyntax, source, key, actions, nullActions);
			}
		}

		#region ITraceEvaluationInfo

		/// <summary>
		/// Source is shown as a labelled evaluation; both action kinds are traced as composed
		/// actions.
		/// </summary>
		private static readonly EvaluationDetailConfig[] EvaluationDetailConfigs = {
			new EvaluationDetailConfig(LogicInfoArgument.Source, EvaluationDetailType.Evaluation, "Source"),
			new EvaluationDetailConfig(LogicInfoArgument.Action, EvaluationDetailType.ComposedAction),
			new EvaluationDetailConfig(LogicInfoArgument.DefaultAction, EvaluationDetailType.ComposedAction),
		};

		IEnumerable<TraceEventFrameSet> ITraceEvaluationInfo.GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent, Guid languageRuleDefId) {
			// Name/value frames and unconfigured frames are both processed, not only the
			// configured arguments.
			return GenerateTraceEventAndEvaluationDetails(traceEvent, frame, infoResolver, languageRuleDefId, true, true, EvaluationDetailConfigs);
		}
		#endregion
	}

	internal class ReadOnlyReadObjectEvalInfoNotNullActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IReadObjectEvalInfoNotNullActionsCollection {
		internal ReadOnlyReadObjectEvalInfoNotNullActionsCollection(List<IEvalInfo> inner) : base(inner) {
		}
	}

	internal class ReadObjectEvalInfoNotNullActionsCollection : InfoCollection<EvalInfo, IEvalInfo> {
		private ReadOnlyReadObjectEvalInfoNotNullActionsCollection _readOnlyCopy;

		/// <summary>
		/// Reads Provider from the parent, which is why the parent builds this collection only
		/// after its base initialization.
		/// </summary>
		public ReadObjectEvalInfoNotNullActionsCollection(ReadObjectEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			ReadObjectEvalInfo = parentInfo;
		}

		public ReadObjectEvalInfo ReadObjectEvalInfo { get; private set; }

		/// <summary>
		/// Lazily cached read-only view, rebuilt after any change.
		/// </summary>
		public ReadOnlyReadObjectEvalInfoNotNullActionsCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyReadObjectEvalInfoNotNullActionsCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// Set on any change and never cleared here.
			ReadObjectEvalInfo.NotNullActions_HasMembers = true;
			// Dropping the cache makes the next ReadOnly read rebuild the view from the current
			// contents, so a view built before an edit is not handed out again.
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}

	internal class ReadOnlyReadObjectEvalInfoNullActionsCollection : ReadOnlyInfoCollection<IEvalInfo>, IReadObjectEvalInfoNullActionsCollection {
		internal ReadOnlyReadObjectEvalInfoNullActionsCollection(List<IEvalInfo> inner) : base(inner) {
		}
	}

	internal class ReadObjectEvalInfoNullActionsCollection : InfoCollection<EvalInfo, IEvalInfo> {
		private ReadOnlyReadObjectEvalInfoNullActionsCollection _readOnlyCopy;

		/// <summary>
		/// Built the same way as the non-null collection; the two differ only in which parent flag
		/// their change handler sets.
		/// </summary>
		public ReadObjectEvalInfoNullActionsCollection(ReadObjectEvalInfo parentInfo) : base(parentInfo.Provider, null) {
			ReadObjectEvalInfo = parentInfo;
		}

		public ReadObjectEvalInfo ReadObjectEvalInfo { get; private set; }

		/// <summary>
		/// Lazily cached read-only view, rebuilt after any change.
		/// </summary>
		public ReadOnlyReadObjectEvalInfoNullActionsCollection ReadOnly =>
			_readOnlyCopy ?? (_readOnlyCopy = new ReadOnlyReadObjectEvalInfoNullActionsCollection(ToReadOnlyList()));

		protected override void _onCollectionChanged(CollectionChangeEventArgs e) {
			// Set on any change and never cleared here.
			ReadObjectEvalInfo.NullActions_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
	}
}
