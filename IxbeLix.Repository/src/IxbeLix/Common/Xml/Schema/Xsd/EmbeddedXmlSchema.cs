using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Common.Xml.Schema.Xsd
{
	/// <summary>
	/// The text of an XSD or WSDL document kept inside a definition, with the location it was
	/// loaded from, so the document and the documents it includes or imports can be used
	/// without reaching that location again.
	/// </summary>
	[Serializable]
	[XmlRoot("EmbeddedXmlSchema", Namespace = "")]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class EmbeddedXmlSchema
	{
		public enum SchemaType
		{
			Xsd,
			Wsdl
		}

		/// <summary>
		/// The document text.
		/// </summary>
		public string Schema { get; set; }

		public SchemaType Type { get; set; }

		/// <summary>
		/// The absolute URI the document was loaded from; null when it is not known.
		/// </summary>
		public string OriginalSchemaLocation { get; set; }

		/// <summary>
		/// A hash code of the documents and the given version text; the same documents in the
		/// same order with the same version always give the same code.
		/// </summary>
		public static int GetWsdlHashcode(EmbeddedXmlSchema[] schemas, string version)
		{
			int hash = HashCodeUtility.GetPersistableHashCode(version);
			if (schemas != null)
			{
				foreach (EmbeddedXmlSchema schema in schemas)
				{
					hash = HashCodeUtility.CombinePersistableHashCode(hash, (int)schema.Type);
					hash = HashCodeUtility.CombinePersistableHashCode(hash, schema.Schema);
				}
			}
			return hash;
		}

		/// <summary>
		/// An embedded XSD made from schema text that has no recorded location (as kept by older
		/// definitions).
		/// </summary>
		public static EmbeddedXmlSchema UpgradeXsdFromEntityDefsInfo(string xmlSchemaString)
		{
			return new EmbeddedXmlSchema
			{
				Schema = xmlSchemaString,
				Type = SchemaType.Xsd
			};
		}

		/// <summary>
		/// The schema and every schema it includes, imports or redefines (as loaded into it by
		/// an XmlSchemaSet), each as an embedded XSD with its location. The given schema comes
		/// first. Schemas in visited are skipped, which ends include cycles.
		/// </summary>
		public static EmbeddedXmlSchema[] GetEmbeddedXmlSchemaList(XmlSchema schema, string schemaLocation, List<XmlSchema> visited)
		{
			var result = new List<EmbeddedXmlSchema>();
			CollectEmbeddedXmlSchemas(schema, ToAbsoluteLocation(null, schemaLocation), visited, result);
			return result.ToArray();
		}

		private static void CollectEmbeddedXmlSchemas(XmlSchema schema, string location, List<XmlSchema> visited, List<EmbeddedXmlSchema> result)
		{
			if (schema == null || visited.Contains(schema))
				return;
			visited.Add(schema);

			using (var writer = new StringWriter())
			{
				schema.Write(writer);
				result.Add(new EmbeddedXmlSchema { Schema = writer.ToString(), Type = SchemaType.Xsd, OriginalSchemaLocation = location });
			}

			foreach (XmlSchemaExternal external in schema.Includes.OfType<XmlSchemaExternal>())
			{
				if (external.Schema == null)
					continue;
				string externalLocation = external.SchemaLocation != null
					? ToAbsoluteLocation(location, external.SchemaLocation)
					: external.Schema.SourceUri;
				CollectEmbeddedXmlSchemas(external.Schema, externalLocation, visited, result);
			}
		}

		/// <summary>
		/// Reads the embedded XSDs and links each include, import and redefine to the embedded
		/// schema found at its location, so the first schema can be compiled without reaching
		/// those locations. Returns the first schema.
		/// </summary>
		public static XmlSchema AssignXmlSchemaIncludesFromEmbeddedXmlSchemaList(EmbeddedXmlSchema[] embeddedSchemas)
		{
			if (embeddedSchemas == null || embeddedSchemas.Length == 0)
				throw new RuleException("There are no embedded XML schemas to load.");

			var schemas = new List<KeyValuePair<string, XmlSchema>>();
			foreach (EmbeddedXmlSchema embeddedSchema in embeddedSchemas.Where(s => s.Type == SchemaType.Xsd))
			{
				using (var reader = new StringReader(embeddedSchema.Schema))
				{
					schemas.Add(new KeyValuePair<string, XmlSchema>(embeddedSchema.OriginalSchemaLocation, XmlSchema.Read(reader, null)));
				}
			}
			if (schemas.Count == 0)
				throw new RuleException("There are no embedded XSD schemas to load.");

			foreach (var pair in schemas)
			{
				foreach (XmlSchemaExternal external in pair.Value.Includes.OfType<XmlSchemaExternal>())
				{
					if (external.SchemaLocation == null)
						continue;
					string externalLocation = ToAbsoluteLocation(pair.Key, external.SchemaLocation);
					var match = schemas.FirstOrDefault(s => s.Key != null && string.Equals(s.Key, externalLocation, StringComparison.OrdinalIgnoreCase));
					if (match.Value != null)
						external.Schema = match.Value;
				}
			}

			return schemas[0].Value;
		}

		/// <summary>
		/// The location as an absolute URI, resolved against the base location when it is
		/// relative; the location itself when it cannot be made absolute.
		/// </summary>
		private static string ToAbsoluteLocation(string baseLocation, string location)
		{
			if (string.IsNullOrEmpty(location))
				return location;

			Uri uri;
			if (Uri.TryCreate(location, UriKind.Absolute, out uri))
				return uri.AbsoluteUri;

			Uri baseUri;
			if (baseLocation != null && Uri.TryCreate(baseLocation, UriKind.Absolute, out baseUri) && Uri.TryCreate(baseUri, location, out uri))
				return uri.AbsoluteUri;

			if (baseLocation == null && location.IndexOfAny(Path.GetInvalidPathChars()) < 0
				&& Uri.TryCreate(Path.GetFullPath(location), UriKind.Absolute, out uri))
				return uri.AbsoluteUri;

			return location;
		}
	}
}
