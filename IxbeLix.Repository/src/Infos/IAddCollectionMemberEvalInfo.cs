/*
 * Evaluation contract for adding a member to a collection. It exposes the target collection
 * evaluation, the new member's source, actions applied to the new member with a flag for whether
 * any exist, a value stack key, a lookup key for an existing container, the
 * EnsureAutoSeqRingIsComplete flag and a CopyMode.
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
    internal interface IAddCollectionMemberEvalInfo : IEvalInfo, IInfo
    {
        IEvalInfo TargetCollectionEvalInfo { get; }
        IEvalInfo NewMemberSource { get; }
        IAddCollectionMemberEvalInfoNewMemberActionsCollection NewMemberActions { get; }
        bool NewMemberActions_HasMembers { get; }
        string NewMemberStackKey { get; }
        string ExistingContainerLookupKey { get; }
        bool EnsureAutoSeqRingIsComplete { get; }
        CopyMode CopyContainerMode { get; }
    }
}
