/*
 * One action column of a decision table. It exposes a numeric id and a source Guid, its names, the
 * owning table, its actions with a _HasMembers flag, and IsSetValueAction together with the target
 * evaluation SetValueActionTargetEval.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableActionColumnInfo : IInfo
    {
        int ColumnId { get; }
        Guid ColumnSourceId { get; }
        string ColumnName { get; }
        string ColumnDisplayName { get; }
        bool IsSetValueAction { get; }
        IDecisionTableInfo DecisionTableInfo { get; }
        IDecisionTableActionColumnInfoActionsCollection Actions { get; }
        bool Actions_HasMembers { get; }
        IEvalInfo SetValueActionTargetEval { get; }
        string ActionName { get; }
    }
}
