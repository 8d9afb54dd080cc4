namespace IxbeLix.Repository
{
	/// <summary>
	/// Data Element Type
	/// </summary>
	public enum DataElementType
	{
		/// <summary>
		/// Bare (without schema) collections of fields.  May be used for testing.
		/// </summary>
		Table = 1,

		/// <summary>
		/// Xml document
		/// </summary>
		XmlDocument = 2,

		/// <summary>
		/// Query Value List Data Element for internal use.
		/// </summary>
		List = 3,

		/// <summary>
		/// SQL Query Data Element
		/// </summary>
		SqlQuery = 5,

		/// <summary>
		/// Folder in the database connection tree view
		/// </summary>
		DataFolder = 6,

		/// <summary>
		/// XPath Query Data Element
		/// </summary>
		XPathQuery = 7,

		/// <summary>
		/// Inline Value List Data Element
		/// </summary>
		InlineValueList = 8,

		/// <summary>
		/// Linked Value List Data Element
		/// </summary>
		LinkedValueList = 9,

		/// <summary>
		/// REST Operation Data Element
		/// </summary>
		RestOperation=10
	}
}
