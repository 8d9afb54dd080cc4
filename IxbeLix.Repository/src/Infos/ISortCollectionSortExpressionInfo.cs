/*
 * A sort expression info whose only member of its own is a sort direction.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISortCollectionSortExpressionInfo : IInfo
    {
      CollectionSortDirection SortDirection { get; }

    }
}
#pragma warning restore 1591
