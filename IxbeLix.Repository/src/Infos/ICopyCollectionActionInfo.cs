/*
 * Action contract for copying into a collection. It exposes the copy action and target collection
 * evaluations, a CopyMode for source members and a lookup key for existing containers. It also
 * exposes SortAction, with SortExpressions_HasMembers telling whether any sort expressions exist.
 */
using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using System.Reflection.Emit;
using IxbeLix.Repository.Serialization;
using IxbeLix.Common;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime;
using IxbeLix.Common;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    internal interface ICopyCollectionActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo CopyAction { get; }
        IEvalInfo TargetCollectionEval { get; }
        CopyMode CopySourceMembersMode { get; }
        bool SortExpressions_HasMembers { get; }
        IEvalInfo SortAction { get; }
        string ExistingContainerLookupKey { get; }
    }
}
