namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the SortCollectionSortExpressionInfo members.
    /// </summary>
    internal interface ICopyCollectionActionInfoSortExpressionsCollection : IInfoCollection<ISortCollectionSortExpressionInfo>
    {
    }
}
