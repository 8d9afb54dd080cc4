namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of TableDataContainerInfo; it adds nothing to ICollectionInfo.
    /// </summary>
    internal interface ITableDataContainerInfo : ICollectionInfo
    {
    }
}
