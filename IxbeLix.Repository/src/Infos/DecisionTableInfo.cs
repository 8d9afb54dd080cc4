/*
 * Turns a decision table definition into a DecisionTableInfo and later builds it. Loading creates
 * the condition and action column infos, then reads each row's cells through per-column caches, so
 * a value used by many rows maps to one shared info. Finally it loads the actions' rule elements
 * as hidden child logic and binds each built result back to its action. At build time the table
 * checks its version date formulas, stamps its function id and builds every condition column
 * before any action column. As a logical container it keeps its children in the parent container's
 * values under the "Child" group key, and for tracing it emits one decision table event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Repository.Infos
{
	internal class DecisionTableInfo : LogicInfo, IDecisionTableInfo, ILogicalContainerInfo
	{
		/// <summary>
		/// Assigned to the inherited FunctionId in Build, so every built table carries this same
		/// id.
		/// </summary>
		public static readonly Guid FunctionId = new Guid("{EFB8F8B5-8191-4CB9-B03E-C88DFAA04458}");

		public static class Loader
		{
			public static void Load(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, DecisionTableDef decisionTableDef)
			{
				// A null or empty Versions list loads the table once, directly; otherwise the
				// version-set loader receives LoadVersionedDecisionTable as its load callback.
				if (decisionTableDef.Versions != null && decisionTableDef.Versions.Any())
				{
					LogicVersionSetInfo.VersionedLogicContainerDefLoader.LoadVersionedLogicContainerDef(currentTaskFrame, loadContext, decisionTableDef, LoadVersionedDecisionTable);
				}
				else
				{
					LoadVersionedDecisionTable(currentTaskFrame, loadContext, decisionTableDef);
				}
			}

			private static void LoadVersionedDecisionTable(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, DecisionTableDef decisionTableDef)
			{
				// The info is registered first because the action column and row loaders below
				// receive it.
				var decisionTableInfo = loadContext.AddChildInfo<DecisionTableInfo>(decisionTableDef);
				// Only copied here; no code in this file reads ExitOnFirstTrue.
				decisionTableInfo.ExitOnFirstTrue = decisionTableDef.ExitOnFirstTrue;
				decisionTableInfo.OverriddenVersionDateExpressions = VersionSelectionFormulasInfo.VersionDefLoader.CheckCreateContextVersionDateSettings(currentTaskFrame, loadContext.InfoLoadEngine, decisionTableDef);

				// Keyed by DimensionID because a cell names its column by SourceDimensionID rather
				// than by position; each entry also caches the infos already made for that
				// column's values.
				var conditionColumns = new Dictionary<Guid, ConditionColumn>(decisionTableDef.Conditions.Count);
				var actionColumns = new Dictionary<Guid, ActionColumn>(decisionTableDef.Actions.Count);

				// Both are passed only to DecisionTableActionInfo.Loader.Load. After all rows are
				// read, the first one's RuleElementDef values are loaded as child logic, and the
				// second maps a def Guid back to its action so the built logic can be attached.
				var childLogicDefs = new Dictionary<DecisionTableActionInfo, RuleElementDef>();
				var childLogicDefGuidToInfoLookup = new Dictionary<Guid, DecisionTableActionInfo>();
		
				for (int i = 0; i < decisionTableDef.Conditions.Count; i++)
				{
					var conditionDimensionDef = decisionTableDef.Conditions[i];
					var conditionColumnInfo = DecisionTableConditionColumnInfo.Loader.Load(currentTaskFrame, loadContext, conditionDimensionDef, i);
					conditionColumns[conditionDimensionDef.DimensionID] = new ConditionColumn(conditionDimensionDef, conditionColumnInfo);
					decisionTableInfo.ConditionColumns.Add(conditionColumnInfo);
				}

				for (int i = 0; i < decisionTableDef.Actions.Count; i++)
				{
					var actionDimensionDef = decisionTableDef.Actions[i];
					var actionColumnInfo = DecisionTableActionColumnInfo.Loader.Load(currentTaskFrame, loadContext, decisionTableInfo, actionDimensionDef, i);
					actionColumns[actionDimensionDef.DimensionID] = new ActionColumn(actionDimensionDef, actionColumnInfo);
					decisionTableInfo.ActionColumns.Add(actionColumnInfo);
				}

				// Shared by all rows and columns. An ordinal is taken only when a value is met for
				// the first time in its column, so a condition first used in row 1 takes 0, and
				// reusing it in row 5 takes no new number.
				int conditionOrdinal = 0;
				int actionOrdinal = 0;

				for (int rowIndex = 0; rowIndex < decisionTableDef.Decisions.Count; rowIndex++)
				{
					var decisionDef = decisionTableDef.Decisions[rowIndex];
					var rowInfo = DecisionTableRowInfo.Loader.Load(currentTaskFrame, loadContext, decisionTableInfo, decisionDef, rowIndex);
					decisionTableInfo.Rows.Add(rowInfo);

					// columnIndex is the node's position in the row and feeds only error messages.
					// Null cells are dropped and the rest are sorted by ColumnId, so cell order
					// follows the columns whatever the node order. AddRange enumerates at once, so
					// the ordinals advance here, in node order.
					rowInfo.ConditionCells.AddRange(
						decisionDef.ConditionNodes.Cast<ConditionNodeDef>().Select((conditionNodeDef, columnIndex) => LoadConditionCell(currentTaskFrame, loadContext, conditionNodeDef,
							columnIndex, conditionColumns, rowIndex, ref conditionOrdinal))
							.Where(conditionInfo => conditionInfo != null)
							.OrderBy(conditionInfo => conditionInfo.ColumnInfo.ColumnId));

					// Same pattern for actions; an action value missing from its column yields
					// null with no authoring error.
					rowInfo.ActionCells.AddRange(
						decisionDef.ActionNodes.Cast<ActionNodeDef>().Select((actionNodeDef, columnIndex) => LoadActionCell(currentTaskFrame, loadContext, actionNodeDef,
							columnIndex, actionColumns, childLogicDefs, childLogicDefGuidToInfoLookup, rowIndex, ref actionOrdinal))
							.Where(actionInfo => actionInfo != null)
							.OrderBy(actionInfo => actionInfo.ColumnInfo.ColumnId));
				}

				// Runs only after every row is read, when each column's Conditions list holds
				// every distinct condition its cells used.
				foreach (var condition in conditionColumns.Values.Select(column => column.ConditionColumnInfo))
				{
					DecisionTableConditionColumnInfo.Loader.LoadPossibleConditionEvaluations(currentTaskFrame, loadContext, condition);
				}

				var childLogicLoadContext = loadContext.ForChildLogicContainer(decisionTableInfo, LogicGroupKeys.Child);
				// Turns off author visibility for the child logic; the context to use from here on
				// comes back through the out parameter and replaces the old one.
				childLogicLoadContext.Set_IsVisibleToAuthor(false, out childLogicLoadContext);

				LogicDefLoader.Load_ChildLogic(currentTaskFrame, childLogicLoadContext, childLogicDefs.Values);

				// Reads back the logic built under this table's Child group and matches each item
				// to its action by the Guid of its source def; an unmatched item stops the load
				// with an exception.
				var decisionTableLogicValues = loadContext.RuleSetInfo.ParentContainer.Values.GetChildLogicFor(decisionTableInfo, LogicGroupKeys.Child);
				foreach (var builtInfo in decisionTableLogicValues)
				{
					DecisionTableActionInfo decisionTableActionInfo;
					if (childLogicDefGuidToInfoLookup.TryGetValue(builtInfo.SourceDefGuid, out decisionTableActionInfo))
					{
						decisionTableActionInfo.BLAction = builtInfo;
					}
					else
					{
						throw new Exception("Unable to build Decision Table BL action '" + builtInfo.Name + "'.");
					}
				}
			}

			/// <summary>
			/// Returns the shared condition info for a cell, creating, caching and flagging it
			/// consumed on first use. It returns null for a None condition or a value absent from
			/// the column. An absent value records an authoring error with 1-based numbers unless
			/// the column allows nulls: rowIndex 0 and columnIndex 2 report row 1, column 3. A
			/// dimension that isn't a column of this table throws.
			/// </summary>
			private static DecisionTableConditionInfo LoadConditionCell(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ConditionNodeDef conditionNodeDef, 
				int columnIndex, Dictionary<Guid, ConditionColumn> conditionColumns, int rowIndex, ref int conditionOrdinal)
			{
				ConditionColumn column;
				if (conditionColumns.TryGetValue(conditionNodeDef.SourceDimensionID, out column))
				{
					DecisionTableConditionInfo conditionInfo;
					if (!column.ConditionInfos.TryGetValue(conditionNodeDef.SourceValueID, out conditionInfo))
					{
						ConditionValueDef conditionValueDef;
						if (column.ConditionValues.TryGetValue(conditionNodeDef.SourceValueID, out conditionValueDef))
						{
							// A None cell tests nothing, so it adds no condition to its row.
							if (conditionValueDef.ConditionType == ConditionTypes.None)
								return null;
							// Post-increment: this condition takes the current ordinal and the
							// next new one takes one more.
							conditionInfo = DecisionTableConditionInfo.Loader.Load(currentTaskFrame, loadContext, conditionValueDef, column.ConditionColumnInfo, conditionOrdinal++);
							column.ConditionColumnInfo.Conditions.Add(conditionInfo);
							column.ConditionInfos[conditionNodeDef.SourceValueID] = conditionInfo;
							column.ConditionColumnInfo.FlagConsumed(conditionInfo);
						}
						else if (!column.ConditionDimensionDef.AllowNullValues)
						{
							currentTaskFrame.RecordAuthoringError(AuthoringErrorMessages.Factory.DecisionTableCellError(column.ConditionDimensionDef.Name, rowIndex + 1, columnIndex + 1));
						}
					}

					return conditionInfo;
				}

				throw new Exception($"Unable to build Decision Table condition column {columnIndex + 1} for row {rowIndex + 1}.");
			}

			/// <summary>
			/// Returns the cached action info for the cell's value, building and adding it to the
			/// column on first use. It returns null when the value isn't in the column and throws
			/// when the dimension isn't.
			/// </summary>
			private static DecisionTableActionInfo LoadActionCell(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ActionNodeDef actionNodeDef, int columnIndex,
				Dictionary<Guid, ActionColumn> actionColumns, Dictionary<DecisionTableActionInfo, RuleElementDef> childLogicDefs, Dictionary<Guid, DecisionTableActionInfo> childLogicDefGuidToInfoLookup, int rowIndex, ref int actionOrdinal)
			{
				ActionColumn column;
				if (actionColumns.TryGetValue(actionNodeDef.SourceDimensionID, out column))
				{
					DecisionTableActionInfo actionInfo;
					if (!column.ActionInfos.TryGetValue(actionNodeDef.SourceValueID, out actionInfo))
					{
						ActionValueDef actionValueDef;
						if (column.ActionValues.TryGetValue(actionNodeDef.SourceValueID, out actionValueDef))
						{
							actionInfo = DecisionTableActionInfo.Loader.Load(currentTaskFrame, loadContext, column, actionValueDef, childLogicDefs, childLogicDefGuidToInfoLookup, actionOrdinal++);
							column.ActionColumnInfo.Actions.Add(actionInfo);
							column.ActionInfos[actionNodeDef.SourceValueID] = actionInfo;
						}
					}

					return actionInfo;
				}

				throw new Exception($"Unable to build Decision Table action column {columnIndex + 1} for row {rowIndex + 1}.");
			}
			
			/// <summary>
			/// Working state for one condition column during a single load. ToDictionary throws if
			/// two of its values share a ValueID.
			/// </summary>
			private sealed class ConditionColumn
			{
				public readonly ConditionDimensionDef ConditionDimensionDef;
				public readonly DecisionTableConditionColumnInfo ConditionColumnInfo;

				public readonly Dictionary<Guid, ConditionValueDef> ConditionValues;
				public readonly Dictionary<Guid, DecisionTableConditionInfo> ConditionInfos;

				public ConditionColumn(ConditionDimensionDef conditionDimensionDef, DecisionTableConditionColumnInfo conditionColumnInfo)
				{
					ConditionDimensionDef = conditionDimensionDef;
					ConditionColumnInfo = conditionColumnInfo;
					ConditionValues = conditionDimensionDef.ConditionValues.ToDictionary(condition => condition.ValueID);
					ConditionInfos = new Dictionary<Guid, DecisionTableConditionInfo>();
				}
			}
		
			public sealed class ActionColumn
			{
				public readonly ActionDimensionDef ActionDimensionDef;
				public readonly DecisionTableActionColumnInfo ActionColumnInfo;

				public readonly Dictionary<Guid, ActionValueDef> ActionValues;
				public readonly Dictionary<Guid, DecisionTableActionInfo> ActionInfos;
				/// <summary>
				/// 1-based position of each action value in the definition's list: the first value
				/// maps to 1, the third to 3.
				/// </summary>
				public readonly Dictionary<Guid, int> ActionValueIndex;

				public ActionColumn(ActionDimensionDef actionDimensionDef, DecisionTableActionColumnInfo actionColumnInfo)
				{
					ActionDimensionDef = actionDimensionDef;
					ActionColumnInfo = actionColumnInfo;
					ActionValues = actionDimensionDef.ActionValues.ToDictionary(action => action.ValueID);
					ActionValueIndex = new Dictionary<Guid, int>();
					for (var i = 0; i < ActionDimensionDef.ActionValues.Count;  i++)
					{
						ActionValueIndex[ActionDimensionDef.ActionValues[i].ValueID] = i + 1;
					}

					ActionInfos = new Dictionary<Guid, DecisionTableActionInfo>();
				}
			}

			public static class LogicGroupKeys
			{
				/// <summary>
				/// Group key under which the action logic is stored and read back.
				/// </summary>
				public const string Child = "Child";
			}
		}

	
		/// <summary>
		/// The collections are created with this table as their owner, after the base
		/// initialization.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			_conditionColumns = new DecisionTableInfoConditionColumnsCollection(this);
			_actionColumns = new DecisionTableInfoActionColumnsCollection(this);
			_rows = new DecisionTableInfoRowsCollection(this);
		}

		/// <summary>
		/// Records that the table consumes its columns and its overridden version date formulas;
		/// the rows are not listed.
		/// </summary>
		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ConditionColumns.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, ActionColumns.Cast<IInfo>());
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, OverriddenVersionDateExpressions);
		}

		/// <summary>
		/// Callers going through IDecisionTableInfo get only the ReadOnly views of the three
		/// collections.
		/// </summary>
		IDecisionTableInfoConditionColumnsCollection IDecisionTableInfo.ConditionColumns
		{
			get { return this.ConditionColumns.ReadOnly; }
		}
		IDecisionTableInfoActionColumnsCollection IDecisionTableInfo.ActionColumns
		{
			get { return this.ActionColumns.ReadOnly; }
		}
		IDecisionTableInfoRowsCollection IDecisionTableInfo.Rows
		{
			get { return this.Rows.ReadOnly; }
		}

		public bool ExitOnFirstTrue { get; set; }

		#region Conditions

		private DecisionTableInfoConditionColumnsCollection _conditionColumns;

		public DecisionTableInfoConditionColumnsCollection ConditionColumns { get { return _conditionColumns; } }

		// Persisted Property
		public bool ConditionColumns_HasMembers
		{
			get;
			set;
		}

		#endregion
		#region Actions

		private DecisionTableInfoActionColumnsCollection _actionColumns;

		public DecisionTableInfoActionColumnsCollection ActionColumns { get { return _actionColumns; } }

		// Persisted Property
		public bool ActionColumns_HasMembers
		{
			get;
			set;
		}

		#endregion
		#region Rows

		private DecisionTableInfoRowsCollection _rows;

		public DecisionTableInfoRowsCollection Rows { get { return _rows; } }

		// Persisted Property
		public bool Rows_HasMembers
		{
			get;
			set;
		}

		#endregion

		// Persisted Property
		public VersionSelectionFormulasInfo OverriddenVersionDateExpressions
		{
			get;
			set;
		}

		/// <summary>
		/// Only the columns are built here, all with one schema context made from this table; the
		/// rows are not.
		/// </summary>
		protected override void Build(BuildEngine engine, BuildTaskFrame taskFrame)
		{
			base.Build(engine, taskFrame);

			engine.CheckVersionSelectionFormulasForErrors(taskFrame, EvalSchemaContext.NewFromSource(this), this, OverriddenVersionDateExpressions);

			base.FunctionId = FunctionId;
			var schemaContext = EvalSchemaContext.NewFromSource(this);

			foreach (var column in this.ConditionColumns)
			{
				column.Build(engine, taskFrame, this, schemaContext);
			}
			foreach (var action in this.ActionColumns)
			{
				action.Build(engine, taskFrame, this, schemaContext);
			}
		}

		protected override string GetIconName()
		{
			return "DecisionTable";
		}

		#region Implementation of ILogicalContainerInfo

		public ContainerInfo ContainerInfo
		{
			get { return this.ParentContainer; }
		}

		/// <summary>
		/// New children go into the parent container's values, tagged with this table and the group
		/// key, not into the table itself.
		/// </summary>
		public T AddNewChild<T>(string logicGroupKey) where T : LogicInfo
		{
			return this.ParentContainer.Values.AddNew<T>(this, logicGroupKey);
		}

		public bool ChildrenCanOwnDependencies
		{
			get { return this.LogicDependencyRole.GetChildrenCanOwnDependencies(); }
		}

		public bool ChildrenCanRunInParallel
		{
			get { return this.LogicDependencyRole.GetChildrenCanRunInParallel(); }
		}

		/// <summary>
		/// Explicit for every child, whatever the table's own role.
		/// </summary>
		public ExecutionModel DefaultChildExecutionModel
		{
			get { return ExecutionModel.Explicit; }
		}

		/// <summary>
		/// A sequence owner or child makes its children SequenceChild; OptimizedOwner and None pass
		/// through unchanged; any other role throws.
		/// </summary>
		public LogicDependencyRole DefaultChildLogicDependencyRole
		{
			get 
			{
				switch(this.LogicDependencyRole)
				{
					case LogicDependencyRole.OptimizedOwner:
						return LogicDependencyRole.OptimizedOwner;
					case LogicDependencyRole.SequenceOwner:
					case LogicDependencyRole.SequenceChild:
						return LogicDependencyRole.SequenceChild;
					case LogicDependencyRole.None:
						return LogicDependencyRole.None;
					default:
						throw new Exception("Invalid ruleset execution model");
				}
			}
		}

		/// <summary>
		/// False for every key, so the "Child" group never appears in a child's full name.
		/// </summary>
		public bool IncludeGroupKeyInChildrenFullName(string logicGroupKey)
		{
			return false;
		}

		/// <summary>
		/// Appends the child's name after a slash: a table id "T" and a child named "Price" give
		/// "T/Price".
		/// </summary>
		public string GetRightHandElementId(ValueInfo forChildValueInfo)
		{
			return ((IExecutableInfo) this).RightHandElementId + "/" + forChildValueInfo.Name;
		}

		#endregion
		
		/// <summary>
		/// An iterator, so nothing runs until it is enumerated. It yields exactly one set: the
		/// decision table event and only those non-passthrough child frames that are process
		/// elements named as the when-condition argument.
		/// </summary>
		public override IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId)
		{
			var decisionTableEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.DecisionTable,
				languageRuleDefId: languageRuleDefId, legacyDecisionTableDefId: legacyDecisionTableDefId);
			
			var nonPassthroughLogicChildFrames = new List<ITraceFrame>();

			foreach (var childFrame in frame.GetNonPassthroughChildFrames())
			{
				if (childFrame.ActivityType == TraceActivityType.ProcessElement &&
					LogicInfoArgument.WhenCondition.EqualsName(childFrame.Name))
				{
					nonPassthroughLogicChildFrames.Add(childFrame);
				}
			}

			yield return new TraceEventFrameSet(decisionTableEvent, nonPassthroughLogicChildFrames);
		}
	}
}
