namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of DateDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IDateDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
