using IxbeLix.Repository;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Collections;
using System.Reflection.Emit;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.Exceptions;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Evaluation contract for dictionary-style access to a collection. It exposes the target
    /// collection evaluation, a CreateIfNotFound flag, and member and value evaluation collections
    /// with their _HasMembers flags. It lists only IEvalInfo as its base.
    /// </summary>
    internal interface IDictionaryCollectionAccessorEvalInfo : IEvalInfo
    {
        IEvalInfo TargetCollectionEvalInfo { get; }
        bool CreateIfNotFound { get; }
        IDictionaryCollectionAccessorEvalInfoMemberEvalsCollection MemberEvals { get; }
        bool MemberEvals_HasMembers { get; }
        IDictionaryCollectionAccessorEvalInfoValueEvalsCollection ValueEvals { get; }
        bool ValueEvals_HasMembers { get; }
    }
}
