/*
 * Data version that reaches its XML through a document path info rather than inline text.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface ILinkedXmlDocumentVersionInfo : IDataVersionInfo, IDataInfo, IInfo, Info
    {
        IXmlDocumentPathInfo SourceXmlDocumentPathInfo { get; }
    }
}
