/*
 * Carries a schema complex type with its qualified name and whether it came from an element, and
 * reads the qualified-form defaults from the schema that contains it.
 */
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.Utilities
{
	class XmlSchemaComplexTypeWrapper
	{
		public XmlSchemaComplexType XmlSchemaComplexType;
		public XmlQualifiedNameInfo XmlQualifiedName;
		public bool IsElement;

		public XmlSchemaComplexTypeWrapper(XmlSchemaComplexType xmlSchemaComplexType, XmlQualifiedNameInfo xmlQualifiedName, bool isElement)
		{
			XmlSchemaComplexType = xmlSchemaComplexType;
			XmlQualifiedName = xmlQualifiedName;
			IsElement = isElement;
		}

		/// <summary>
		/// A form default left unset counts as unqualified, since only XmlSchemaForm.Qualified
		/// gives true.
		/// </summary>
		public bool ElementFormDefaultIsQualified
		{
			get
			{
				return GetContainingXmlSchema().ElementFormDefault == XmlSchemaForm.Qualified;
			}
		}

		public bool AttributeFormDefaultIsQualified
		{
			get
			{
				return GetContainingXmlSchema().AttributeFormDefault == XmlSchemaForm.Qualified;
			}
		}

		/// <summary>
		/// Walks the Parent links upward to the nearest XmlSchema and throws a RuleException if the
		/// chain ends without one.
		/// </summary>
		private XmlSchema GetContainingXmlSchema()
		{
			XmlSchemaObject obj = XmlSchemaComplexType.Parent;
			while (obj != null)
			{
				if (obj is XmlSchema)
				{
					return (XmlSchema)obj;
				}
				obj = obj.Parent;
			}
			throw new RuleException("Could not find containing XmlSchema on '" + XmlSchemaComplexType.Name + "'");
		}
	}
}
