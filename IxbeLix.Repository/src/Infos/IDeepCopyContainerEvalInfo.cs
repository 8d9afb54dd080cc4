/*
 * Evaluation contract for deep-copying a container. It exposes the source container evaluation,
 * the target field, the target parent container evaluation, a value stack key for the new target,
 * and an evaluation that copies the children.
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
    internal interface IDeepCopyContainerEvalInfo : IEvalInfo, IInfo
    {
        IEvalInfo SourceContainer { get; }
        IFieldInfo TargetField { get; }
        IEvalInfo TargetParentContainer { get; }
        string TargetContainerValueStackKey { get; }
        IEvalInfo CopyChildrenAction { get; }
    }
}
