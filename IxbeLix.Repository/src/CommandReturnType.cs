namespace IxbeLix.Repository
{
	using System.ComponentModel;

	/// <summary>
	/// Implicit values run from None = 0 to Rows = 4. Inserting a member shifts all later values.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public enum CommandReturnType
	{
		/// <summary>
		/// None
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		None,

		/// <summary>
		/// Hidden from editors like None and Value. Only NumModifiedRows and Rows are offered for
		/// browsing.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		Identity,

		/// <summary>
		/// NumModifiedRows
		/// </summary>
		NumModifiedRows,

		/// <summary>
		/// Value
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		Value,

		/// <summary>
		/// Rows
		/// </summary>
		Rows,
	}
}
