namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of GuidDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IGuidDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
