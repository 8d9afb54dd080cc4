using System;
using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
    /// Serializable class used to encapsulate the data members of DecisionTableConditionColumnInfo.
    /// </summary>
	internal class DecisionTableConditionColumnInfo : Info, IRequiresInfoProvider, IDecisionTableConditionColumnInfo
	{
		/// <summary>
		/// Provides the information needed by the referenced object to find other objects and services
		/// that are part of the same rule application.
		/// </summary>
		protected IRuleAppInfoProvider _provider = null;

		/// <summary>
		/// The collection of Conditions.
		/// </summary>
		private DecisionTableConditionColumnInfoConditionsCollection _conditions;

		/// <summary>
		/// The collection of ConditionEvaluations.
		/// </summary>
		private DecisionTableConditionColumnInfoConditionEvaluationsCollection _conditionEvaluations;

        /// <summary>
        /// Called to initialize any child collections on this info.
        /// </summary>
		protected virtual void Initialize()
		{
			_conditions = new DecisionTableConditionColumnInfoConditionsCollection(this);
			_conditionEvaluations = new DecisionTableConditionColumnInfoConditionEvaluationsCollection(this);
		}
		
		/// <summary>
		/// Returns the internal identifier for this Info.
		/// </summary>
		public int InfoId { get; set; }


		#region IRequiresInfoProvider Implementation

		/// <summary>
		/// Passes the info factory that can be used to retrieve and save info objects.
		/// </summary>
		/// <param name="provider">
		/// Interface that is able to provide Info objects from a Rule App.
		/// </param>
		void IRequiresInfoProvider.SetInfoProvider(IRuleAppInfoProvider provider)
		{
			_provider = provider;
			Initialize();
		}

		/// <summary>
		/// The IRuleAppInfoProvider that contains this Info.
		/// </summary>
		public IRuleAppInfoProvider Provider
		{
			get { return _provider; }
		}

		#endregion

		/// <summary>
		/// The Interface wrapper for this Info object.
		/// </summary>
		IEvalInfo IDecisionTableConditionColumnInfo.LinkedFieldEval
		{
			 get { return this.LinkedFieldEval; }
		}

        /// <summary>
        /// The interface wrapper for this Info object.
        /// </summary>
		IDecisionTableConditionColumnInfoConditionsCollection IDecisionTableConditionColumnInfo.Conditions
		{
			 get { return this.Conditions.ReadOnly; }
		}

        /// <summary>
        /// The interface wrapper for this Info object.
        /// </summary>
		IDecisionTableConditionColumnInfoConditionEvaluationsCollection IDecisionTableConditionColumnInfo.ConditionEvaluations
		{
			 get { return this.ConditionEvaluations.ReadOnly; }
		}

		/// <summary>
        /// The ColumnId property of the info object.
        /// </summary>
		public int ColumnId { get; set; }

		/// <summary>
        /// The ColumnSourceId property of the info object.
        /// </summary>
		public Guid ColumnSourceId { get; set; }

		/// <summary>
        /// The ColumnName property of the info object.
        /// </summary>
		public string ColumnName { get; set; }

		/// <summary>
        /// The LinkedFieldExpression property of the info object.
        /// </summary>
		public string LinkedFieldExpression { get; set; }

		/// <summary>
        /// The LinkedFieldEval property of the info object.
        /// </summary>
		public EvalInfo LinkedFieldEval { get; set; }

		/// <summary>
        /// The Conditions collection of the info object.
        /// </summary>
		public DecisionTableConditionColumnInfoConditionsCollection Conditions
		{
			 get { return _conditions; }
		}

		/// <summary>
        /// True if the info object has any members in the Conditions collection.
        /// </summary>
		public bool Conditions_HasMembers { get; set; }

		/// <summary>
        /// The ConditionEvaluations collection of the info object.
        /// </summary>
		public DecisionTableConditionColumnInfoConditionEvaluationsCollection ConditionEvaluations
		{
			 get { return _conditionEvaluations; }
		}

		/// <summary>
        /// True if the info object has any members in the ConditionEvaluations collection.
        /// </summary>
		public bool ConditionEvaluations_HasMembers { get; set; }

		/// <summary>
		/// Indicates that the LinkedField has to be populated
		/// </summary>
		public bool LinkedFieldIsConsumed { get; set; }

		/// <summary>
		/// Resolves the linked field eval first, because each condition's Build reads it. When
		/// LinkedFieldIsConsumed is false it stays unset, so the conditions must not need it.
		/// </summary>
		public void Build(BuildEngine engine, BuildTaskFrame taskFrame, DecisionTableInfo decisionTableInfo, EvalSchemaContext schemaContext)
		{
			if (LinkedFieldIsConsumed)
			{
				// LinkedField eval
				this.LinkedFieldEval = engine.BuildEvalInfoWithErrorCheck(taskFrame, decisionTableInfo, "LinkedField", schemaContext, this.LinkedFieldExpression);
			}

			// Maps a data type InfoId to an array of field-comparison evaluations indexed by the
			// ConditionTypes ordinal. Conditions look up the shared evaluation for their literal's
			// type and operator here.
			Dictionary<int, DecisionTableConditionEvaluationInfo[]> conditionLookup = new Dictionary<int, DecisionTableConditionEvaluationInfo[]>(4);

			foreach(DecisionTableConditionEvaluationInfo evalInfo in this.ConditionEvaluations)
			{
				// Only field-comparison evaluations carry a ParameterReference. Expression
				// evaluations (Among, Between, Mask) are bound directly to their condition and are
				// kept out of the lookup.
				if (evalInfo.IsFieldComparisonEvaluation)
				{
					int id = evalInfo.ParameterReference.DataType.InfoId;

					DecisionTableConditionEvaluationInfo[] conditionArray;
					if (!conditionLookup.TryGetValue(id, out conditionArray))
					{
						// The array has seven slots, so every field-comparison ComparisonType must
						// cast to an ordinal of 0 to 6. Anything higher throws
						// IndexOutOfRangeException.
						conditionLookup[id] = conditionArray = new DecisionTableConditionEvaluationInfo[7];
					}
					// A later evaluation with the same data type and comparison type replaces an
					// earlier one.
					conditionArray[(int)evalInfo.ComparisonType] = evalInfo;
				}
			}

			// Build Condition Value evals

			foreach(DecisionTableConditionInfo conditionInfo in this.Conditions)
			{
				// Each condition resolves its evaluation from conditionLookup, so the lookup must
				// be complete before this loop runs.
				conditionInfo.Build(engine, taskFrame, decisionTableInfo, schemaContext, this, conditionLookup);
			}
		}

		/// <summary>
		/// Records what this column consumes so dependency tracking includes the linked field eval
		/// and both child collections.
		/// </summary>
		public void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// DecisionTableConditionColumnInfo Consumes
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.LinkedFieldEval);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.Conditions);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ConditionEvaluations);
		}

		/// <summary>
		/// Types ordered at or below Between in the enum need the linked field built. Condition
		/// types ordered after Between do not set the flag.
		/// </summary>
		public void FlagConsumed(DecisionTableConditionInfo conditionInfo)
		{
			if (conditionInfo.ComparisonType <= ConditionTypes.Between)
			{
				this.LinkedFieldIsConsumed = true;
			}
		}

		/// <summary>
		/// Static loader class for loader calls relating to finding Decision Table Condition Columns.
		/// </summary>
		public static class Loader
		{
			/// <summary>
			/// Creates an unpopulated instance of a DecisionTableConditionColumnInfo.
			/// </summary>
			/// <param name="currentTaskFrame">
			/// The current information dependency frame for this info.
			/// </param>
			/// <param name="loadContext">
			/// Context object used to provide information to the loader.
			/// </param>
			/// <param name="columnDef">
			/// The conditionColumnDef object used to populate the info.
			/// </param>
			/// <param name="columnId">
			/// The internal identifier for this Info.
			/// </param>
			public static DecisionTableConditionColumnInfo Load(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ConditionDimensionDef columnDef, int columnId)
			{
				DecisionTableConditionColumnInfo columnInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableConditionColumnInfo>();
				
				columnInfo.ColumnId = columnId;

				columnInfo.ColumnSourceId = columnDef.DimensionID;

				columnInfo.ColumnName = columnDef.Name;

				columnInfo.LinkedFieldExpression = columnDef.TargetExpression;

				return columnInfo;
			}

			public static void LoadPossibleConditionEvaluations(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, DecisionTableConditionColumnInfo conditionColumnInfo)
			{
				// Each ConditionTypes ordinal is processed once. Ordinals must be 0 to 9, or
				// indexing this array throws.
				bool[] conditionTypesProcessed = new bool[10];

				foreach(DecisionTableConditionInfo conditionInfo in conditionColumnInfo.Conditions)
				{
					int ord = (int) conditionInfo.ComparisonType;

					switch(conditionInfo.ComparisonType)
					{
						// Each Among, Between or Expression condition gets its own expression
						// evaluation, because its condition expression is specific to that value.
						case ConditionTypes.Among:
						case ConditionTypes.Between:
						case ConditionTypes.Expression:
							DecisionTableConditionEvaluationInfo expressionConditionEvalInfo = DecisionTableConditionEvaluationInfo.Loader.LoadExpressionCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType);
							conditionColumnInfo.ConditionEvaluations.Add(expressionConditionEvalInfo);
							conditionInfo.ConditionEvaluationInfo = expressionConditionEvalInfo;
							break;
						default:
							// Every other comparison type shares one evaluation per data type. The
							// first time a type is seen, it adds Boolean, Integer, Decimal, String
							// and DateTime variants with a "comparand" parameter, so a literal of
							// any of those parsed types finds an entry in the column's lookup.
							if (!conditionTypesProcessed[ord])
							{
								conditionTypesProcessed[ord] = true;
								conditionColumnInfo.ConditionEvaluations.Add(DecisionTableConditionEvaluationInfo.Loader.LoadFieldComparisonCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType, loadContext.InfoLoadEngine.DataTypes.Boolean, "comparand"));
								conditionColumnInfo.ConditionEvaluations.Add(DecisionTableConditionEvaluationInfo.Loader.LoadFieldComparisonCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType, loadContext.InfoLoadEngine.DataTypes.Integer, "comparand"));
								conditionColumnInfo.ConditionEvaluations.Add(DecisionTableConditionEvaluationInfo.Loader.LoadFieldComparisonCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType, loadContext.InfoLoadEngine.DataTypes.Decimal, "comparand"));
								conditionColumnInfo.ConditionEvaluations.Add(DecisionTableConditionEvaluationInfo.Loader.LoadFieldComparisonCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType, loadContext.InfoLoadEngine.DataTypes.String, "comparand"));
								conditionColumnInfo.ConditionEvaluations.Add(DecisionTableConditionEvaluationInfo.Loader.LoadFieldComparisonCondition(currentTaskFrame, loadContext, conditionInfo.ComparisonType, loadContext.InfoLoadEngine.DataTypes.DateTime, "comparand"));
							}
							break;
					}
				}
			}

		}
	}
}
