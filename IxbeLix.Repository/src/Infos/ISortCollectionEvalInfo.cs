/*
 * An eval over the collection produced by TargetCollectionEval, with a collection of sort values
 * and a _HasMembers flag.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISortCollectionEvalInfo : IEvalInfo
    {
      IEvalInfo TargetCollectionEval { get; }
      ISortCollectionEvalInfoSortValuesCollection SortValues { get; }
      bool SortValues_HasMembers { get; }

    }
}
#pragma warning restore 1591
