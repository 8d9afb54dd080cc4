/*
 * Holds one decision table row, meaning its zero-based index, its owning table and two collections
 * of cells, and builds the row's trace event. Each cell collection is a typed wrapper whose
 * changes set the row's HasMembers flag and clear a cached read-only view, and the row's interface
 * properties hand out that view. Rows are created by Loader.Load and then filled with cells by the
 * table loader. The cell collections exist only after the provider has been set. Tracing labels
 * the row from the run-time frame and names each condition detail frame after its column.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// Any change marks the row as having condition cells and drops the cached read-only view.
	/// </summary>
	internal class DecisionTableRowInfoConditionCellsCollection : InfoCollection<DecisionTableConditionInfo, IDecisionTableConditionInfo>
	{
		/// <summary>
		/// Null means the next read of ReadOnly rebuilds the view from the current items.
		/// </summary>
		ReadOnlyDecisionTableRowInfoConditionCellsCollection _readOnlyCopy;

		public DecisionTableRowInfoConditionCellsCollection(DecisionTableRowInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			DecisionTableRowInfo = parentInfo;
		}

		public DecisionTableRowInfo DecisionTableRowInfo { get; private set; }
		
		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			DecisionTableRowInfo.ConditionCells_HasMembers = true;
			_readOnlyCopy = null;
			// The cache is cleared before the base call, so any read of ReadOnly made during that
			// call already builds a view of the changed list.
			base._onCollectionChanged(e);
		}

		public ReadOnlyDecisionTableRowInfoConditionCellsCollection ReadOnly
		{
			get
			{
				// The view is rebuilt lazily after a change and shared until the next change.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyDecisionTableRowInfoConditionCellsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}
	}

	internal class ReadOnlyDecisionTableRowInfoConditionCellsCollection : ReadOnlyInfoCollection<IDecisionTableConditionInfo>, IDecisionTableRowInfoConditionCellsCollection
	{
		internal ReadOnlyDecisionTableRowInfoConditionCellsCollection(List<IDecisionTableConditionInfo> inner)
			: base(inner)
		{ }
	}
	
	/// <summary>
	/// Same rule as the condition cells collection, for action cells.
	/// </summary>
	internal class DecisionTableRowInfoActionCellsCollection : InfoCollection<DecisionTableActionInfo, IDecisionTableActionInfo>
	{
		ReadOnlyDecisionTableRowInfoActionCellsCollection _readOnlyCopy;

		public DecisionTableRowInfoActionCellsCollection(DecisionTableRowInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			DecisionTableRowInfo = parentInfo;
		}

		public DecisionTableRowInfo DecisionTableRowInfo { get; private set; }
		
		protected override void _onCollectionChanged(System.ComponentModel.CollectionChangeEventArgs e)
		{
			DecisionTableRowInfo.ActionCells_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}

		public ReadOnlyDecisionTableRowInfoActionCellsCollection ReadOnly
		{
			get
			{
				// A null cache here has two causes: the view has not been read yet, or the
				// collection changed after the last read.
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlyDecisionTableRowInfoActionCellsCollection(ToReadOnlyList());
				}

				return _readOnlyCopy;
			}
		}
	}

	internal class ReadOnlyDecisionTableRowInfoActionCellsCollection : ReadOnlyInfoCollection<IDecisionTableActionInfo>, IDecisionTableRowInfoActionCellsCollection
	{
		internal ReadOnlyDecisionTableRowInfoActionCellsCollection(List<IDecisionTableActionInfo> inner)
			: base(inner)
		{ }
	}

	/// <summary>
	/// Implements IInfo directly rather than deriving from LogicInfo, so it keeps its own InfoId
	/// and provider and has no Build step.
	/// </summary>
	internal class DecisionTableRowInfo : IInfo, IRequiresInfoProvider, IDecisionTableRowInfo, ITraceEventInfo
	{
		protected IRuleAppInfoProvider _provider;

		public int InfoId { get; set; }

		/// <summary>
		/// The provider must be set before use, since the cell collections are only created here.
		/// </summary>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}
		public IRuleAppInfoProvider Provider { get { return _provider; } }

		/// <summary>
		/// A derived override that skips this base call leaves ConditionCells and ActionCells null.
		/// </summary>
		protected virtual void Initialize()
		{
			_conditionCells = new DecisionTableRowInfoConditionCellsCollection(this);
			_actionCells = new DecisionTableRowInfoActionCellsCollection(this);
		}

		public static class Loader
		{
			public static DecisionTableRowInfo Load(Builders.BuildTaskFrame currentTaskFrame, Loaders.LogicDefLoadContext loadContext, DecisionTableInfo decisionTableInfo, DecisionTables.DecisionDef decisionDef, int rowIndex)
			{
				// Only the index and owning table are set here, and the table loader adds the
				// cells right after this returns.
				var rowInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableRowInfo>();
				// Zero-based, taken from the table loader's loop over decisions, so the first
				// decision is row 0.
				rowInfo.RowIndex = rowIndex;
				rowInfo.DecisionTableInfo = decisionTableInfo;

				return rowInfo;
			}
		}

		IDecisionTableInfo IDecisionTableRowInfo.DecisionTableInfo
		{
			get { return this.DecisionTableInfo; }
		}
		IDecisionTableRowInfoConditionCellsCollection IDecisionTableRowInfo.ConditionCells
		{
			// Each read returns the shared cached view until the cells change again.
			get { return this.ConditionCells.ReadOnly; }
		}
		IDecisionTableRowInfoActionCellsCollection IDecisionTableRowInfo.ActionCells
		{
			get { return this.ActionCells.ReadOnly; }
		}

		public int RowIndex { get; set; }
		public DecisionTableInfo DecisionTableInfo { get; set; }
		
		public DecisionTableRowInfoConditionCellsCollection ConditionCells { get { return _conditionCells; } }
		DecisionTableRowInfoConditionCellsCollection _conditionCells;

		// Persisted Property
		public bool ConditionCells_HasMembers
		{
			get;
			set;
		}

		public DecisionTableRowInfoActionCellsCollection ActionCells { get { return _actionCells; } }
		DecisionTableRowInfoActionCellsCollection _actionCells;

		// Persisted Property
		public bool ActionCells_HasMembers
		{
			get;
			set;
		}

		/// <summary>
		/// Records nothing for the row itself, and the owning table records its columns as its own
		/// usages.
		/// </summary>
		public void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{ }

		public IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			// Row label comes from the run-time row ID in the frame, not from RowIndex, so it
			// shows as "(Row" followed directly by that ID.
			var valueIndex = frame.GetAspectValue(Common.Instrumentation.InstrumentationPayloadNames.DecisionTableRowNumber.ToString());
			var ruleElementEvent = new TraceEvent(parentEventId, frame, TraceActivityType.DecisionTableRow, false, frame.Result)
			{
				DisplayName = infoResolver.ResolveDefName(DecisionTableInfo) + " (Row" + valueIndex + ")",
				Context = infoResolver.ResolveAuthoringContext(DecisionTableInfo.LogicalParentContainer),
				StateIdentifier = frame.StateContainerKey + DecisionTableInfo.RightHandElementId + "/" + "Row" + valueIndex,
			};

			// Maps each condition's evaluation info ID to its column name so that condition detail
			// frames can be labelled; a duplicate ID keeps the last column.
			var childFrameNameLookup = new Dictionary<int, string>(ConditionCells.Count);
			// Each condition cell is reached through its evaluation info, so a cell without a
			// ConditionEvaluationInfo fails here.
			foreach (var conditionCell in ConditionCells)
			{
				childFrameNameLookup[conditionCell.ConditionEvaluationInfo.ConditionEval.InfoId] = conditionCell.ColumnInfo.ColumnName;
			}

			// Condition evaluation frames become detail events whose names come from the lookup
			// built above.
			return EvalInfo.GenerateTraceEventAndEvaluationDetails(ruleElementEvent, frame, infoResolver, languageRuleDefId,
				true, true,
				new EvaluationDetailConfig(LogicInfoArgument.Condition, EvaluationDetailType.Evaluation, childFrame =>
				{
					// Frames with no matching column fall back to the plain label "Condition".
					return childFrameNameLookup.TryGetValue(childFrame.StateValueId, out var conditionColumnName) ? conditionColumnName : "Condition";
				}));
		}


	}
}
