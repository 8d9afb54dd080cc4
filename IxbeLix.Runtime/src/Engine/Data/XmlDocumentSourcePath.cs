/*
 * Points at an XML document on disk and loads it into an XPathDocument once, on the first read of
 * Xml.
 */
using IxbeLix.Repository.Infos;
using System.IO;
using System.Xml.XPath;

namespace IxbeLix.Runtime.Engine.Data
{
    internal sealed class XmlDocumentSourcePath : IXmlDocumentSourcePath
    {
        private readonly IXmlDocumentPathInfo _pathInfo;
        private readonly string _path;
        private XPathDocument _xml;

        public XmlDocumentSourcePath(IXmlDocumentPathInfo pathInfo, string path)
        {
            _pathInfo = pathInfo;
            _path = path;
        }

        public int InfoId
        {
            get { return _pathInfo.InfoId; }
        }

        public XPathDocument Xml
        {
            get 
            { 
                // Locking on the path info means concurrent first reads load the file only once;
                // if opening or parsing throws, _xml stays null and the next read tries again.
                lock (_pathInfo)
                {
                    if (_xml == null)
                    {
                        using (var reader = File.OpenText(_path))
                        {
                            _xml = new XPathDocument(reader);
                        }
                    }
                    return _xml;
                }
            }
        }

        public string XmlDocumentPathUri
        {
            get { return _path; }
        }
    }
}
