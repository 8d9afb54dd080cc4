namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of ValueListDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IValueListDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
