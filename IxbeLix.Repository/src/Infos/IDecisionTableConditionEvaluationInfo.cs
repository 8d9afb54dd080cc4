/*
 * How a condition is evaluated: a ConditionTypes comparison, a parameter reference, the condition
 * evaluation, and whether it compares against a field.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.DecisionTables;
using System.Reflection.Emit;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableConditionEvaluationInfo : IInfo
    {
        ConditionTypes ComparisonType { get; }
        IParameterReferenceEvalInfo ParameterReference { get; }
        IEvalInfo ConditionEval { get; }
        bool IsFieldComparisonEvaluation { get; }
    }
}
