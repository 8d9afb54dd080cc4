/*
 * One condition cell: ordinal, source Guid, its evaluation info and column, and the ConditionTypes
 * comparison. It also holds the comparison value as text, a second right-hand text named for
 * Between, a display name and the right-hand evaluation.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Expressions;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableConditionInfo : IInfo
    {
        int ConditionOrdinal { get; }
        Guid ConditionValueSourceId { get; }
        IDecisionTableConditionEvaluationInfo ConditionEvaluationInfo { get; }
        IDecisionTableConditionColumnInfo ColumnInfo { get; }
        ConditionTypes ComparisonType { get; }
        string ComparisonValueExpression { get; }
        string ComparisonBetweenRhsExpression { get; }
        string DisplayName { get; }
        IEvalInfo RhsArgumentEval { get; }
    }
}
