namespace IxbeLix.Repository
{
	/// <summary>
	/// The XML schema of the rule repository definitions.
	/// </summary>
	public static class RuleRepositorySchemaDef
	{
		/// <summary>
		/// The namespace of the rule repository schema, used by the XmlType of every definition.
		/// </summary>
		public const string Namespace = "http://www.ixbelix.com/XmlSchema/Schema";
	}
}
