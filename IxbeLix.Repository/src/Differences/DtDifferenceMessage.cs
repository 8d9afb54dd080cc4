/*
 * A difference message that also records whether it concerns a language rule, its decision table
 * ID and a difference kind.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Differences
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DtDifferenceMessage : RuleRepositoryDifferenceMessage
	{
		/// <summary>
		/// Like the other two properties here, this is left out of XML, so only the base message
		/// fields are written.
		/// </summary>
		[XmlIgnore]
		public bool IsLanguage { get; set; }

		[XmlIgnore]
		public Guid DecisionTableId { get; set; }

		[XmlIgnore]
		public DecisionTableDifferenceType DecisionTableDifferenceType { get; set; }
	}
}
