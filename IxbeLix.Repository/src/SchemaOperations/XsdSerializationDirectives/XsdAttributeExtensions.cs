/*
 * Copies an attribute dictionary by shallow-copying each attribute and keying the copy by the
 * attribute's own QualifiedName rather than by its old key; when two attributes share a name, the
 * later one wins.
 */
using System.Collections.Generic;
using System.Xml;

namespace IxbeLix.Repository.SchemaOperations.XsdSerializationDirectives
{
	internal static class XsdAttributeExtensions
	{
		public static Dictionary<XmlQualifiedName, XsdAttribute> Copy(this Dictionary<XmlQualifiedName, XsdAttribute> attributes)
		{
			var copiedAttributes = new Dictionary<XmlQualifiedName, XsdAttribute>();

			foreach (var xsdAttribute in attributes.Values)
				copiedAttributes[xsdAttribute.QualifiedName] = xsdAttribute.Copy();

			return copiedAttributes;
		}
	}
}
