using System;
using System.Collections.Specialized;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// The settings of an XPath query: the XML document it runs on, the query text and the names
	/// of its parameters.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class XPathQuerySettings : RuleExceptionValue
	{
		private StringCollection _parameters = new StringCollection();
		private string _dataElementName = "";
		private string _queryText = "";

		///<summary>
		///Class constructor.
		///</summary>
		public XPathQuerySettings()
		{
		}

		/// <summary>
		/// Names of the query parameters.
		/// </summary>
		public StringCollection Parameters
		{
			get { return _parameters; }
			set { _parameters = value ?? new StringCollection(); }
		}

		/// <summary>
		/// Name of the XML document data element that the query runs on.
		/// </summary>
		public string DataElementName
		{
			get { return _dataElementName; }
			set { _dataElementName = value; }
		}

		/// <summary>
		/// The XPath query text.
		/// </summary>
		public string QueryText
		{
			get { return _queryText; }
			set { _queryText = value; }
		}
	}
}
