namespace IxbeLix.Repository
{
	using IxbeLix.Repository.Attributes;

	/// <summary>
	/// Execute is 0 and so the default. Members without EnumListDisplayItem show under their own
	/// name.
	/// </summary>
	public enum CommandType
	{
		/// <summary>
		/// Execute
		/// </summary>
		Execute,

		/// <summary>
		/// Select Rows
		/// </summary>
		[EnumListDisplayItem("Select Rows")]
		Select,

		/// <summary>
		/// Select Value
		/// </summary>
		[EnumListDisplayItem("Select Value")]
		SelectValue
	}
}
