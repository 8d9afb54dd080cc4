/*
 * Data version whose XML is held inline as a string.
 */
namespace IxbeLix.Repository.Infos
{
    internal interface IInlineXmlDocumentVersionInfo : IDataVersionInfo, IDataInfo, IInfo, Info
    {
        string InlineXml { get; }
    }
}
