/*
 * An eval that applies a collection of actions to a target collection. It has a flag for clearing
 * that collection and a stack key string for it.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IUpdateCollectionEvalInfo : IEvalInfo
    {
      IEvalInfo TargetCollectionEval { get; }
      bool ClearTargetCollection { get; }
      IUpdateCollectionEvalInfoActionsCollection Actions { get; }
      bool Actions_HasMembers { get; }
      string TargetCollectionStackKey { get; }

    }
}
#pragma warning restore 1591
