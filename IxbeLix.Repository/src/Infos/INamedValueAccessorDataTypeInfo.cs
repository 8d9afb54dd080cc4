namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of NamedValueAccessorDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface INamedValueAccessorDataTypeInfo : IDataTypeInfo
    {
    }
}
