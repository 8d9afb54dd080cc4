namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of EnumerableObjectAccessorDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface IEnumerableObjectAccessorDataTypeInfo : IDataTypeInfo
    {
    }
}
