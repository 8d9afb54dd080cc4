/*
 * Exposes an XPath document with its source URI and info id.
 */
using System.Xml.XPath;

namespace IxbeLix.Runtime.Engine.Data
{
	internal interface IXmlDocumentSourcePath
	{
		int InfoId { get; }
		string XmlDocumentPathUri { get; }
		XPathDocument Xml { get; }
	}
}
