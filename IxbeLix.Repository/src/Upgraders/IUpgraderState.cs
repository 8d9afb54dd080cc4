/*
 * Exposes working upgrade XML either as a string or as an XmlReader that is handed back through
 * ReleaseXmlReader.
 */
using System.Xml;

namespace IxbeLix.Repository.Upgraders
{
	internal interface IUpgraderState
	{
		XmlReader GetXmlReader();
		void ReleaseXmlReader(XmlReader reader);
		string GetXml();
		void UpdateWorkingXml( string xml );
	}
}
