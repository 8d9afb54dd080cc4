namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of IntegerDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IIntegerDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
