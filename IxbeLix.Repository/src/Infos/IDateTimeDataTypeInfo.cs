namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of DateTimeDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IDateTimeDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
