namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of QueryDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface IQueryDataTypeInfo : IDataTypeInfo
    {
    }
}
