/*
 * Decision table contract as executable logic. It holds condition columns, action columns and
 * rows, each with a _HasMembers flag, plus the ExitOnFirstTrue flag. Rows, columns and cells each
 * point back to their owning table or column.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface IDecisionTableInfo : ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        bool ExitOnFirstTrue { get; }
        IDecisionTableInfoConditionColumnsCollection ConditionColumns { get; }
        bool ConditionColumns_HasMembers { get; }
        IDecisionTableInfoActionColumnsCollection ActionColumns { get; }
        bool ActionColumns_HasMembers { get; }
        IDecisionTableInfoRowsCollection Rows { get; }
        bool Rows_HasMembers { get; }
    }
}
