namespace IxbeLix.Repository
{
	/// <summary>
	/// Specifies the format of a source document defined by an entity.
	/// </summary>
	public enum SourceDocumentDataType
	{
		/// <summary>
		/// The source document is in XML format.
		/// </summary>
		XML,
		/// <summary>
		/// The source document is in JSON format.
		/// </summary>
		JSON
	}
}
