/*
 * Names two decision table action kinds with implicit numbering: SetValue is 0 and Notification is
 * 1. A field of this type that was never assigned therefore holds SetValue.
 */
using IxbeLix.Repository;
using System.Reflection.Emit;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
          using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.DecisionTables
{
    public enum ActionTypes
    {
        SetValue
        , Notification
    }
}
