namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of TableDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface ITableDataTypeInfo : IDataTypeInfo
    {
    }
}
