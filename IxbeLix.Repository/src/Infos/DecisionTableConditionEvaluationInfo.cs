using System;
using System.Windows;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;

using IxbeLix.Repository.DecisionTables;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
    /// Serializable class used to encapsulate the data members of DecisionTableConditionEvaluationInfo.
    /// </summary>
	internal class DecisionTableConditionEvaluationInfo : Info, IRequiresInfoProvider, IDecisionTableConditionEvaluationInfo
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
		 IParameterReferenceEvalInfo IDecisionTableConditionEvaluationInfo.ParameterReference
		{
			 get { return this.ParameterReference; }
		}

		/// <summary>
		/// The Interface wrapper for this Info object.
		/// </summary>
		 IEvalInfo IDecisionTableConditionEvaluationInfo.ConditionEval
		{
			 get { return this.ConditionEval; }
		}

		/// <summary>
        /// The ComparisonType property of the info object.
        /// </summary>
		public ConditionTypes ComparisonType { get; set; }

		/// <summary>
        /// The ParameterReference property of the info object.
        /// </summary>
		public ParameterReferenceEvalInfo ParameterReference { get; set; }

		/// <summary>
        /// The ConditionEval property of the info object.
        /// </summary>
		public EvalInfo ConditionEval { get; set; }

		/// <summary>
		/// True only for evaluations created by LoadFieldComparisonCondition. Expression
		/// evaluations never set ParameterReference.
		/// </summary>
		public bool IsFieldComparisonEvaluation
		{
			get { return this.ParameterReference != null; }
		}

		/// <summary>
		/// Records the condition eval as consumed. It stays null for field comparisons until a
		/// condition builds it.
		/// </summary>
		public void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			// DecisionTableConditionEvaluationInfo Consumes
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.ConditionEval);
		}

		/// <summary>
		/// Static loader class for loader calls relating to finding Decision Table Condition Evaluations.
		/// </summary>
		public static class Loader
		{
			/// <summary>
			/// Creates an unpopulated instance of a DecisionTableConditionEvaluationInfo.
			/// </summary>
			/// <param name="currentTaskFrame">
			/// The current information dependency frame for this info.
			/// </param>
			/// <param name="loadContext">
			/// Context object used to provide information to the loader.
			/// </param>
			/// <param name="comparisonType">
			/// The ConditionType of the condition
			/// </param>
			/// <param name="dataType">
			/// The data type of the comparison
			/// </param>
			/// <param name="parameterName">
			/// The name of the parameter reference or "".
			/// </param>
			public static DecisionTableConditionEvaluationInfo LoadFieldComparisonCondition(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ConditionTypes comparisonType, DataTypeInfo dataType, string parameterName)
			{
				DecisionTableConditionEvaluationInfo evalInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableConditionEvaluationInfo>();

				evalInfo.ComparisonType = comparisonType;

				// The presence of this parameter reference is what marks the evaluation as a field
				// comparison.
				evalInfo.ParameterReference = ParameterReferenceEvalInfo.Loader.Load(currentTaskFrame, loadContext, dataType, parameterName);
				
				return evalInfo;
			}

			/// <summary>
			/// Creates an instance of a DecisionTableConditionEvaluationInfo for an expression condition.
			/// </summary>
			public static DecisionTableConditionEvaluationInfo LoadExpressionCondition(BuildTaskFrame currentTaskFrame, LogicDefLoadContext loadContext, ConditionTypes comparisonType)
			{
				// No ParameterReference is set, so IsFieldComparisonEvaluation is false and
				// ConditionEval is filled in later by the condition's Build.
				DecisionTableConditionEvaluationInfo evalInfo = loadContext.InfoLoadEngine.NewInfo<DecisionTableConditionEvaluationInfo>();
				evalInfo.ComparisonType = comparisonType;
				return evalInfo;
			}
		}
	}
}
