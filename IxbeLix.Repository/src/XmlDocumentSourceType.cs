namespace IxbeLix.Repository
{
	/// <summary>
	/// Specifies if the XML document defined by an Entity is mapped to an inline table or a linked table.
	/// </summary>
	public enum XmlDocumentSourceType
	{
		/// <summary>
		/// Indicates that the source document is a linked document.
		/// </summary>
		Linked,
		/// <summary>
		/// Indicates the document is inline (contained inside the Entity).
		/// </summary>
		Inline
	}
}
