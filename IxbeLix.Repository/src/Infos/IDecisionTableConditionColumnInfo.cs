/*
 * One condition column: an id, a source Guid, a name and the linked field as expression text and
 * as an evaluation. It also holds its conditions and a separate collection of condition
 * evaluations, each with a _HasMembers flag.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableConditionColumnInfo : IInfo
    {
        int ColumnId { get; }
        Guid ColumnSourceId { get; }
        string ColumnName { get; }
        string LinkedFieldExpression { get; }
        IEvalInfo LinkedFieldEval { get; }
        IDecisionTableConditionColumnInfoConditionsCollection Conditions { get; }
        bool Conditions_HasMembers { get; }
        IDecisionTableConditionColumnInfoConditionEvaluationsCollection ConditionEvaluations { get; }
        bool ConditionEvaluations_HasMembers { get; }
    }
}
