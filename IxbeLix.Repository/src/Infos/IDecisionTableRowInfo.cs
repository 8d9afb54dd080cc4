/*
 * One row of a decision table: its index, the owning table, and its condition and action cells,
 * each with a _HasMembers flag.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableRowInfo : IInfo
    {
        int RowIndex { get; }
        IDecisionTableInfo DecisionTableInfo { get; }
        IDecisionTableRowInfoConditionCellsCollection ConditionCells { get; }
        bool ConditionCells_HasMembers { get; }
        IDecisionTableRowInfoActionCellsCollection ActionCells { get; }
        bool ActionCells_HasMembers { get; }
    }
}
