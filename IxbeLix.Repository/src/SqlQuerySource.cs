namespace IxbeLix.Repository
{
	/// <summary>
	/// Specifies the source that a SQL query is run against.
	/// </summary>
	public enum SqlQuerySource
	{
		/// <summary>
		/// The query is run against a database endpoint.
		/// </summary>
		DatabaseEndPoint,

		/// <summary>
		/// The query is run against an inline table.
		/// </summary>
		InlineTable
	}
}
