using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// One restriction facet of an imported simple type: the facet type name (for example
	/// XmlSchemaMaxLengthFacet) and its value.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class RestrictionInfo
	{
		public RestrictionInfo()
		{
		}

		public RestrictionInfo(string name, string value)
		{
			Name = name;
			Value = value;
		}

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Value { get; set; }
	}
}
