/*
 * Serves an XPath document kept outside the repository and read through an IXmlDocumentSourcePath.
 * Each GetNavigator call and each XPathDocument read asks the source path for its Xml, so the
 * container holds no copy of its own and reports IsLinked as true.
 */
using System.Xml.XPath;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class LinkedXmlDocumentContainer : XmlDocumentContainer
    {
        private readonly IXmlDocumentSourcePath _xmlDocumentSourcePath;

        public LinkedXmlDocumentContainer(ILinkedXmlDocumentVersionInfo documentInfo, IXmlDocumentSourcePath sourcePath)
          : base(documentInfo)
        {
            _xmlDocumentSourcePath = sourcePath;
        }

        public IXmlDocumentSourcePath SourcePath
        {
            get { return _xmlDocumentSourcePath; }
        }

        protected override XPathNavigator GetNavigator()
        {
            return XPathDocument.CreateNavigator();
        }

        public override bool IsLinked
        {
            get { return true; }
        }

        public override XPathDocument XPathDocument
        {
            get { return _xmlDocumentSourcePath.Xml; }
        }
    }
}
