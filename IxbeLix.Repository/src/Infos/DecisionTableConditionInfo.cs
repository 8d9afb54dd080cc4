using System;
using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.DecisionTables;


namespace IxbeLix.Repository.Infos
{
	/// <summary>
    /// Serializable class used to encapsulate the data members of DecisionTableConditionInfo.
    /// </summary>
	internal class DecisionTableConditionInfo : Info, IRequiresInfoProvider, IDecisionTableConditionInfo
	{
		/// <summary>
		/// Provides the information needed by the referenced object to find other objects and services
		/// that are part of the same rule application.
		/// </summary>
		protected IRuleAppInfoProvider _provider = null;

		/// <summary>
		/// Called to initialize any child collections on this info.
		/// </summary>
		protected virtual void Initialize()
		{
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
		IDecisionTableConditionEvaluationInfo IDecisionTableConditionInfo.ConditionEvaluationInfo
		{
			get { return this.ConditionEvaluationInfo; }
		}

		/// <summary>
	    /// The Interface wrapper for this Info object.
		/// </summary>
		IDecisionTableConditionColumnInfo IDecisionTableConditionInfo.ColumnInfo
		{
			get { return this.ColumnInfo; }
		}

		/// <summary>
		/// The Interface wrapper for this Info object.
		/// </summary>
		IEvalInfo IDecisionTableConditionInfo.RhsArgumentEval
		{
			get { return this.RhsArgumentEval; }
		}

		/// <summary>
        /// The ConditionOrdinal property of the info object.
        /// </summary>
		public int ConditionOrdinal { get; set; }

		/// <summary>
        /// The ConditionValueSourceId property of the info object.
        /// </summary>
		public Guid ConditionValueSourceId { get; set; }

		/// <summary>
        /// The ConditionEvaluationInfo property of the info object.
        /// </summary>
		public DecisionTableConditionEvaluationInfo ConditionEvaluationInfo { get; set; }

		/// <summary>
        /// The ColumnInfo property of the info object.
        /// </summary>
		public DecisionTableConditionColumnInfo ColumnInfo { get; set; }

		/// <summary>
        /// The ComparisonType property of the info object.
        /// </summary>
		public ConditionTypes ComparisonType { get; set; }

		/// <summary>
        /// The ComparisonValueExpression property of the info object.
        /// </summary>
		public string ComparisonValueExpression { get; set; }

		/// <summary>
        /// The ComparisonBetweenRhsExpression property of the info object.
        /// </summary>
		public string ComparisonBetweenRhsExpression { get; set; }

		/// <summary>
        /// The DisplayName property of the info object.
        /// </summary>
		public string DisplayName { get; set; }

		/// <summary>
        /// The RhsArgumentEval property of the info object.
        /// </summary>
		public EvalInfo RhsArgumentEval { get; set; }

		/// <summary>
		/// The column's Build must have run first, so that LinkedFieldEval and the lookup are
		/// populated. The linked field is dereferenced for every typed comparison, Between and
		/// Among.
		/// </summary>
		public void Build(BuildEngine engine, BuildTaskFrame taskFrame, DecisionTableInfo decisionTableInfo, EvalSchemaContext schemaContext, DecisionTableConditionColumnInfo columnInfo, Dictionary<int, DecisionTableConditionEvaluationInfo[]> conditionEvalLookup)
		{
			// Build Condition Evaluations
			EvalInfo linkedFieldEval = columnInfo.LinkedFieldEval;

			switch (this.ComparisonType)
			{
				case ConditionTypes.EqualTo:
				case ConditionTypes.NotEqualTo:
				case ConditionTypes.LessThan:
				case ConditionTypes.GreaterThan:
				case ConditionTypes.EqualToOrLessThan:
				case ConditionTypes.EqualToOrGreaterThan:
				{
					LiteralNode rhsExpressionNode = ParseLiteralExpressionForTypedComparison(linkedFieldEval.ResultDataType.IsString, this.ComparisonValueExpression);
					this.RhsArgumentEval = engine.BuildEvalInfo(taskFrame, schemaContext, rhsExpressionNode);
					engine.EnsureEvalTypesSupportScalarComparison(linkedFieldEval, this.RhsArgumentEval);

					// Throws KeyNotFoundException if the literal's data type has no entry in the
					// column's lookup. The entry is null if no evaluation was loaded for this
					// comparison type.
					DecisionTableConditionEvaluationInfo conditionEvalInfo = conditionEvalLookup[this.RhsArgumentEval.ResultDataType.InfoId][(int)this.ComparisonType];
					// The shared evaluation is built only once. Later conditions with the same
					// type and operator reuse the same operator eval.
					if (conditionEvalInfo.ConditionEval == null)
					{
						// If no condition eval was generated yet, we need to create a generic inline
						// function eval info that has a reference to the CEI.ParameterReference and
						// the LinkedFieldEval as children.

						string comparisonOperatorSyntax;
						Guid comparisonOperatorFunctionId;

						if (TryGetComparisonOperatorSyntaxAndFunctionId(this.ComparisonType, out comparisonOperatorSyntax, out comparisonOperatorFunctionId))
						{
							conditionEvalInfo.ConditionEval = engine.GetOrCreateEvalToOperatorEvalInfo(comparisonOperatorFunctionId, comparisonOperatorSyntax, engine.DataTypes.Boolean, linkedFieldEval, conditionEvalInfo.ParameterReference);
						}
						else
						{
							throw new BuildException(AuthoringErrorMessages.Factory.UnsupportedScalerComparison(linkedFieldEval.ResultDataType.FullName, this.RhsArgumentEval.ResultDataType.FullName));
						}
					}
					this.ConditionEvaluationInfo = conditionEvalInfo;
					break;
				}
				case ConditionTypes.Between:
				{
					LiteralNode lower = ParseLiteralExpressionForTypedComparison(linkedFieldEval.ResultDataType.IsString, this.ComparisonValueExpression);
					LiteralNode upper = ParseLiteralExpressionForTypedComparison(linkedFieldEval.ResultDataType.IsString, this.ComparisonBetweenRhsExpression);

					// String bounds are wrapped in quotes so they parse as string literals, dates are
					// written as date literals. Other values are inserted as their literal text.
					string lowerSyntax = lower.DataType == DataType.String ? ("\"" + lower.LiteralStringValue + "\"") : lower.DataType == DataType.DateTime ? lower.BuildNodeExpression() : lower.LiteralStringValue;
					string upperSyntax = upper.DataType == DataType.String ? ("\"" + upper.LiteralStringValue + "\"") : upper.DataType == DataType.DateTime ? upper.BuildNodeExpression() : upper.LiteralStringValue;
					// Uses the culture's list separator, because the generated expression is
					// parsed as an authored expression. For example, with "," the result is
					// IsBetween(Field,1,10).
					string listSeparator = CultureUtility.GetListSeparator();

					string comparisonExpression = "IsBetween(" + columnInfo.LinkedFieldExpression + listSeparator + lowerSyntax + listSeparator + upperSyntax + ")";

					// This relies on ConditionEvaluationInfo having been set at load time. That
					// happens for Between in LoadPossibleConditionEvaluations.
					this.ConditionEvaluationInfo.ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, decisionTableInfo, "Condition", schemaContext, comparisonExpression);
					break;
				}
				case ConditionTypes.Among:
				{
					string listSeparator = CultureUtility.GetListSeparator();
					// BUG:  This will not work if the string value of the expression includes the list separator
					string[] values = this.ComparisonValueExpression.Split(listSeparator[0]);
					for(int i = 0; i < values.Length; ++i)
					{
						LiteralNode literal = ParseLiteralExpressionForTypedComparison(linkedFieldEval.ResultDataType.IsString, values[i]);
						// BUG:  This writes the actual string literal rather than the string decoded value
						// and will not work if the string value includes special characters like quote or list separator
						values[i] = literal.DataType == DataType.String ? ("\"" + literal.LiteralStringValue + "\"") : literal.DataType == DataType.DateTime ? literal.BuildNodeExpression() : literal.LiteralStringValue;
					}
					// Produces, for example, IsMatch(Field,"a","b") when the separator is ",".
					string comparisonExpression = "IsMatch(" + columnInfo.LinkedFieldExpression + listSeparator + string.Join(listSeparator, values) + ")";

					this.ConditionEvaluationInfo.ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, decisionTableInfo, "Condition", schemaContext, comparisonExpression);
					break;
				}
				default:
					// Expression and any other unlisted types use the authored value expression as the
					// whole condition.
					this.ConditionEvaluationInfo.ConditionEval = engine.BuildEvalInfoForAuthoredValueExpressionWithErrorCheck(taskFrame, decisionTableInfo, "Condition", schemaContext, this.ComparisonValueExpression);
					break;
			}
		}

		/// <summary>
		/// Maps the six scalar comparison types to their operator syntax and function id. All other
		/// types return false with a null syntax and an empty Guid.
		/// </summary>
		static bool TryGetComparisonOperatorSyntaxAndFunctionId(ConditionTypes type, out string syntax, out Guid functionId)
		{
			switch (type)
			{
				case ConditionTypes.EqualTo:
					syntax = "=";
					functionId = IxbeLix.Repository.Infos.Builders.EqualToFunctionBuilder.FunctionId;
					return true;
				case ConditionTypes.NotEqualTo:
					syntax = "<>";
					functionId = IxbeLix.Repository.Infos.Builders.NotEqualToFunctionBuilder.FunctionId;
					return true;
				case ConditionTypes.LessThan:
					syntax = "<";
					functionId = IxbeLix.Repository.Infos.Builders.LessThanFunctionBuilder.FunctionId;
					return true;
				case ConditionTypes.GreaterThan:
					syntax = ">";
					functionId = IxbeLix.Repository.Infos.Builders.GreaterThanFunctionBuilder.FunctionId;
					return true;
				case ConditionTypes.EqualToOrLessThan:
					syntax = "<=";
					functionId = IxbeLix.Repository.Infos.Builders.LessThanOrEqualFunctionBuilder.FunctionId;
					return true;
				case ConditionTypes.EqualToOrGreaterThan:
					syntax = ">=";
					functionId = IxbeLix.Repository.Infos.Builders.GreaterThanOrEqualFunctionBuilder.FunctionId;
					return true;
			}
			syntax = null;
			functionId = Guid.Empty;
			return false;
		}

		/// <summary>
		/// A string-typed left side always yields a string literal. Otherwise the value is tried as
		/// integer, then decimal, then bool, then date. For example, "5" becomes an integer and
		/// "5.0" a decimal. Text that matches none of these falls back to a string.
		/// </summary>
		internal static LiteralNode ParseLiteralExpressionForTypedComparison(bool lhsIsString, string rhsExpression)
		{
			if (lhsIsString)
			{
				return new LiteralString(rhsExpression);
			}
			else
			{
				long parsedLong;
				// The parse uses the current culture, and integer must be tried before decimal, or
				// whole numbers would become decimals.
				if (long.TryParse(rhsExpression, out parsedLong))
				{
					return new LiteralInteger(parsedLong);
				}

				decimal parsedDecimal;
				if (decimal.TryParse(rhsExpression, out parsedDecimal))
				{
					return new LiteralDecimal(parsedDecimal);
				}

				bool parsedBool;
				if (bool.TryParse(rhsExpression, out parsedBool))
				{
					return new LiteralBoolean(parsedBool);
				}

				DateTime parsedDate;
				if (DateTime.TryParse(rhsExpression, out parsedDate))
				{
					return new LiteralDateTime(parsedDate);
				}

				return new LiteralString(rhsExpression);
			}
		}

		public void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// DecisionTableConditionInfo Consumes
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.RhsArgumentEval);
		}

		/// <summary>
		/// Static loader class for loader calls relating to finding Decision Table Condition Values.
		/// </summary>
		public static class Loader
		{
			/// <summary>
			/// Creates an unpopulated instance of a DecisionTableConditionInfo.
			/// </summary>
			/// <param name="currentTaskFrame">
			/// The current information dependency frame for this info.
			/// </param>
			/// <param name="loadContext">
			/// Context object used to provide information to the loader.
			/// </param>
			/// <param name="conditionValueDef">
			/// The conditionValueDef object used to populate the info.
			/// </param>
			/// <param name="columnInfo">
			/// The Condition Column that owns this condition.
			/// </param>
			public static DecisionTableConditionInfo Load(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ConditionValueDef conditionValueDef, DecisionTableConditionColumnInfo columnInfo, int conditionOrdinal)
			{
				DecisionTableConditionInfo conditionInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableConditionInfo>();

				conditionInfo.ConditionOrdinal = conditionOrdinal;

				conditionInfo.ConditionValueSourceId = conditionValueDef.ValueID;

				conditionInfo.ColumnInfo = columnInfo;
				
				conditionInfo.ComparisonType = conditionValueDef.ConditionType;

				// Between reads two tokens as its bounds. Every other type reads a single Value
				// token.
				if (conditionValueDef.ConditionType == ConditionTypes.Between)
				{
					conditionInfo.ComparisonValueExpression = DecisionTableDef.GetExpressionStringFromInvariantCulture(conditionValueDef.Tokens[Literals.Value1]);
					
					conditionInfo.ComparisonBetweenRhsExpression = DecisionTableDef.GetExpressionStringFromInvariantCulture(conditionValueDef.Tokens[Literals.Value2]);
				}
				else
				{
					conditionInfo.ComparisonValueExpression = DecisionTableDef.GetExpressionStringFromInvariantCulture(conditionValueDef.Tokens[Literals.Value]);
				}

				conditionInfo.DisplayName = conditionValueDef.DisplayName;

				return conditionInfo;
			}
		}
	}
}
