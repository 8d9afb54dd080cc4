/*
 * Declares a data container that holds an XPath document, says whether it is linked, and runs an
 * XPath query for a given frame, returning the matching navigators.
 */
using System.Collections.Generic;
using System.Xml.XPath;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data
{
	internal interface IXmlDocumentContainer : IDataContainer
	{
		bool IsLinked { get; }
		XPathDocument XPathDocument { get; }

		IEnumerable<XPathNavigator> Execute(RuleEngine engine, IDataInfo queryInfo, long frameId, string xpathQuery);
	}

}
