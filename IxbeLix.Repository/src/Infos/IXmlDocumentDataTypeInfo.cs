namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Contract of XmlDocumentDataTypeInfo; it adds nothing to IDataTypeInfo.
    /// </summary>
    internal interface IXmlDocumentDataTypeInfo : IDataTypeInfo
    {
    }
}
