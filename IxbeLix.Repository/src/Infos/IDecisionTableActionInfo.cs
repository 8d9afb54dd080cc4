/*
 * One action cell: its ordinal, source Guid, owning column, names, the evaluation of the value to
 * set, and BLAction, a logic info.
 */
using System;
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableActionInfo : IInfo
    {
        int ActionOrdinal { get; }
        Guid ActionSourceId { get; }
        IDecisionTableActionColumnInfo ColumnInfo { get; }
        string Name { get; }
        string DisplayName { get; }
        IEvalInfo SetValueActionValueEval { get; }
        ILogicInfo BLAction { get; }
    }
}
