namespace IxbeLix.Repository.Serialization.XmlSerializerApi
{
	/// <summary>
	/// XML namespaces used in the XmlType and XmlRoot attributes of serialized types.
	/// </summary>
	public static class XmlNamespaceSettings
	{
		/// <summary>
		/// The namespace of the regression test suite types.
		/// </summary>
		public const string RegressionSchemaNS = "http://www.ixbelix.com/XmlSchema/Schema/Regression";
	}
}
