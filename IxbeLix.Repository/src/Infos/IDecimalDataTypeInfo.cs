namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of DecimalDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IDecimalDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
