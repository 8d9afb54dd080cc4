namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of TableInfo; it adds nothing to IVersionableDataInfo.
    /// </summary>
    internal interface ITableInfo : IVersionableDataInfo
    {
    }
}
