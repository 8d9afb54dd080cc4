using IxbeLix.Repository;
using IxbeLix.Repository.Utility;
using System.Reflection.Emit;
using IxbeLix.Repository.Paths;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Schema;
using IxbeLix.Repository.Serialization;
using IxbeLix.Repository.RuleModel;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.ProtocolBuffers.ProtoBuf;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
          using IxbeLix.Runtime;
using IxbeLix.Repository.Exports;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ReferenceFinders;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.DecisionTables
{
    /// <summary>
    /// A decision table action column either assigns a value or raises a notification.
    /// </summary>
    public enum ActionTypes
    {
        SetValue
        , Notification
    }
}
