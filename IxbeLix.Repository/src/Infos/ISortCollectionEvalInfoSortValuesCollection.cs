namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Read-only view of the SortValues (SortCollectionMemberSortValueInfo members).
    /// </summary>
    internal interface ISortCollectionEvalInfoSortValuesCollection : IInfoCollection<ISortCollectionMemberSortValueInfo>
    {
    }
}
