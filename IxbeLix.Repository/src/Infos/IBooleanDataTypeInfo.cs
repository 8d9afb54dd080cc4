namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of BooleanDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IBooleanDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
