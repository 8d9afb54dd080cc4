/*
 * Action contract for copying an entity. It exposes the evaluation that does the copy, the
 * evaluation of the target, and a string key for finding an existing container.
 * ICopyCollectionActionInfo and IAddCollectionMemberEvalInfo have a key property of the same name.
 */
using System;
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
    internal interface ICopyEntityActionInfo : IActionInfo, ILogicInfo, IValueInfo, IInfo, IExecutableInfo, ITraceEventInfo
    {
        IEvalInfo Action { get; }
        string ExistingContainerLookupKey { get; }
        IEvalInfo TargetEvalInfo { get; }
    }
}
