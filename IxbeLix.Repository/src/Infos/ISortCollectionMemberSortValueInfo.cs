
/*
 * One sort key: an eval that produces the value to sort by, and its direction.
 */
#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISortCollectionMemberSortValueInfo : IInfo
    {
      IEvalInfo SortValueEval { get; }
      CollectionSortDirection SortDirection { get; }

    }
}
#pragma warning restore 1591
