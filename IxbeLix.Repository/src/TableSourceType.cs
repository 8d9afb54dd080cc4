namespace IxbeLix.Repository
{
	/// <summary>
	/// Defines if the mapped source is a LinkedTable or an InlineTable
	/// </summary>
	public enum TableSourceType
	{
		/// <summary>
		/// The associated table is defined in an external source using a
		/// uri and a collection of connection strings.
		/// </summary>
		LinkedTable,

		/// <summary>
		/// The associated table is defined in-line as XML.
		/// </summary>
		Inline
	}
}
