/*
 * Serves an XPath document embedded in the version info. The first constructor parses the inline
 * XML on first use through Lazy, and the second wraps a document that is already parsed.
 * GetNavigator and the XPathDocument property both read that same lazily created document, so the
 * XML is parsed at most once per container.
 */
using System;
using System.IO;
using System.Xml.XPath;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class InlineXmlDocumentContainer : XmlDocumentContainer
    {
        private readonly Lazy<XPathDocument> _xdoc;

        public InlineXmlDocumentContainer(IInlineXmlDocumentVersionInfo documentInfo)
          : base(documentInfo)
        {
            _xdoc = new Lazy<XPathDocument>(() => new XPathDocument(new StringReader(documentInfo.InlineXml)));
        }

        public InlineXmlDocumentContainer(IInlineXmlDocumentVersionInfo documentInfo, XPathDocument xdoc)
          : base(documentInfo)
        {
            _xdoc = new Lazy<XPathDocument>(() => xdoc);
        }

        protected override XPathNavigator GetNavigator()
        {
            return _xdoc.Value.CreateNavigator();
        }

        public override bool IsLinked
        {
            get { return false; }
        }

        public override XPathDocument XPathDocument
        {
            get { return _xdoc.Value; }
        }
    }
}
