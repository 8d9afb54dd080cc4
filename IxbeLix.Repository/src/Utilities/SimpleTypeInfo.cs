/*
 * Holds a field's qualified name, its simple type's qualified name and that type's facet
 * collection, with no behavior of its own.
 */
using System.Xml;
using System.Xml.Schema;

namespace IxbeLix.Repository.Utilities
{
	class SimpleTypeInfo
	{
		public XmlQualifiedName FieldXmlQualifiedName;
		public XmlQualifiedName TypeXmlQualifiedName;
		public XmlSchemaObjectCollection Facets;

		public SimpleTypeInfo(XmlQualifiedName fieldXmlQualifiedName, XmlQualifiedName typeXmlQualifiedName, XmlSchemaObjectCollection facets)
		{
			FieldXmlQualifiedName = fieldXmlQualifiedName;
			TypeXmlQualifiedName = typeXmlQualifiedName;
			Facets = facets;
		}
	}
}
