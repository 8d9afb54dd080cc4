namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of StringDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IStringDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
