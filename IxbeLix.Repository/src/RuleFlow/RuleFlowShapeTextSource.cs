/*
 * Where a rule flow shape's text comes from: its value, alias or name.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.RuleFlow
{
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public enum RuleFlowShapeTextSource
	{
		Value,
		Alias,
		Name
	}
}
