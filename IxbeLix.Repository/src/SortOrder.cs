namespace IxbeLix.Repository
{
	/// <summary>
	/// Defines the available ordering of a rule set
	/// </summary>
	public enum SortOrder
	{
		/// <summary>
		/// Sort by name in ascending order
		/// </summary>
		Ascending,

		/// <summary>
		/// Sort by name in descending order
		/// </summary>
		Descending,

		/// <summary>
		/// Sort by precedence number on each contained rule (default)
		/// </summary>
		ByIndex
	}
}
