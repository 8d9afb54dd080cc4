using System;
using System.Xml;
using System.Xml.Serialization;

namespace IxbeLix.Repository
{
	/// <summary>
	/// A serializable XML qualified name: a local name and a namespace.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
	public class XmlQualifiedNameInfo
	{
		public XmlQualifiedNameInfo()
		{
		}

		public XmlQualifiedNameInfo(XmlQualifiedName qualifiedName)
		{
			Name = qualifiedName.Name;
			Namespace = qualifiedName.Namespace;
		}

		[XmlAttribute]
		public string Name { get; set; }

		[XmlAttribute]
		public string Namespace { get; set; }
	}
}
