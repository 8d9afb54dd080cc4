namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of NullDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface INullDataTypeInfo : IDataTypeInfo
    {
    }
}
