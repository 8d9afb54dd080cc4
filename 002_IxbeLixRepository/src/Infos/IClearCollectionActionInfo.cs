using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Schema;
using IxbeLix.Repository.Utility;
using System.Reflection.Emit;
using IxbeLix.Repository.Paths;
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
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Action that removes all members from a target collection.
    /// </summary>
    internal interface IClearCollectionActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo TargetCollectionEvalInfo { get; }
    }
}
