namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Names shared by the catalog service data contracts and the def xml they carry.
	/// </summary>
	internal static class Constants
	{
		/// <summary>
		/// Namespace of the service data contracts; the same one the service contracts declare.
		/// </summary>
		public const string DataContractNamespace = "http://www.ixbelix.com/XmlSchema/Schema";

		/// <summary>
		/// The rule application schema.
		/// </summary>
		public static class Schema
		{
			public const string XmlNamespace = "http://www.ixbelix.com/XmlSchema/Schema";
		}

		/// <summary>
		/// Attribute names used in def xml.
		/// </summary>
		public static class Attributes
		{
			public const string Guid = "Guid";
			public const string Revision = "Revision";
			public const string SchemaRevision = "SchemaRevision";
			public const string XmlNs = "xmlns";
		}

		/// <summary>
		/// Well-known namespace urls.
		/// </summary>
		public static class Urls
		{
			/// <summary>
			/// The namespace of xmlns attributes themselves.
			/// </summary>
			public const string XmlNsAttrNamespace = "http://www.w3.org/2000/xmlns/";
		}
	}
}
