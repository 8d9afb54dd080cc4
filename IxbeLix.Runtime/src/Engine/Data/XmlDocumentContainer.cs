/*
 * Base for containers that run XPath queries over an XML document that a subclass supplies through
 * GetNavigator. Execute places the navigator on the first element and selects from there. When the
 * document is linked and summary statistics are on, it also reports the elapsed time to the
 * engine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.XPath;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using System.Xml.Serialization;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Logic;

namespace IxbeLix.Runtime.Engine.Data
{
	internal abstract class XmlDocumentContainer : IXmlDocumentContainer, IDataContainer
	{
		protected readonly IDataVersionInfo _versionInfo;

		protected XmlDocumentContainer(IDataVersionInfo versionInfo)
		{
		    DataContainerId = Guid.NewGuid();
			_versionInfo = versionInfo;
		}

		#region IXmlDocumentContainer Members
	    public IInfo Info
	    {
		    get { return _versionInfo; }
	    }

	    public Guid DataContainerId
        {
            get; private set;
        }

		public IEnumerable<XPathNavigator> Execute(RuleEngine engine, IDataInfo queryInfo, long frameId, string xpathQuery)
		{
			Func<IEnumerable<XPathNavigator>> query = () =>
			{
				var navigator = GetNavigator();
				navigator.MoveToFollowing(XPathNodeType.Element);
				// The navigator also serves as the namespace resolver, so prefixes in the query
				// resolve against the namespaces in scope on that first element; ToArray runs the
				// whole query before the timing ends.
				return navigator.Select(xpathQuery, navigator).Cast<XPathNavigator>().ToArray();
			};

		    if (IsLinked && engine.ShouldInstrument_SummaryStats)
		    {
		        var start = engine.Timer.UtcNow;
		        try
		        {
		            return query();
		        }
		        finally
		        {
		            // This call sits in finally, so the timing is reported even when the query
		            // throws.
		            engine.Instrument_ExternalExecute(queryInfo, start);
		        }
		    }
			else
		    {
		        return query();
		    }
		}

	    public string Name
	    {
            get { return _versionInfo.DataSourceName; }
	    }

	    #endregion
		#region Abstract Members (Internal)

		protected abstract XPathNavigator GetNavigator();

		#endregion

		#region Abstract Properties (Internal)

	    public abstract XPathDocument XPathDocument { get; }
		public abstract bool IsLinked { get; }

		#endregion
	}
}
