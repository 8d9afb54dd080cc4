/*
 * Holds the XML Schema and schema-instance namespace URIs, a shared anyType name, and an extension
 * that checks a name's namespace against the schema URI by exact string comparison.
 */
using System.Xml;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	internal static class XsdDirectiveNames
	{
		public const string XmlSchemaNamespace = "http://www.w3.org/2001/XMLSchema";
		public const string XmlSchemaInstanceNamespace = "http://www.w3.org/2001/XMLSchema-instance";

		public static bool IsXmlSchemaNamespace(this XmlQualifiedName qname)
		{
			return qname.Namespace == XmlSchemaNamespace;
		}

		public static readonly XmlQualifiedName AnyType = new XmlQualifiedName("anyType", XmlSchemaNamespace);
	}
}
