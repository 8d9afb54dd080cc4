namespace IxbeLix.Runtime
{
	/// <summary>
	/// XML namespaces of the runtime's serialized output.
	/// </summary>
	internal static class NamespaceUris
	{
		/// <summary>
		/// The namespace of the rule execution log and the messages and statistics written into
		/// it; the same value as the log's own XmlSchemaNamespace, so a log reads back whole.
		/// </summary>
		public const string Schema = "http://www.schemas.example/XmlSchema/Schema";
	}
}
