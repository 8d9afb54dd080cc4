namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of ElementReferenceDataTypeInfo; it adds nothing to IPrimitiveDataTypeInfo.
    /// </summary>
    internal interface IElementReferenceDataTypeInfo : IPrimitiveDataTypeInfo
    {
    }
}
