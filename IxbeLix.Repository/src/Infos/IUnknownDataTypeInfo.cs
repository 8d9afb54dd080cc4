namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of UnknownDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface IUnknownDataTypeInfo : IDataTypeInfo
    {
    }
}
