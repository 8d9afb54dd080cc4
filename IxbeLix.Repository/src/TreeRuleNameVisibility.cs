namespace IxbeLix.Repository
{
	/// <summary>
	/// An enumeration of values that determines name visibility of all Rule Sets in the Rule Designer.
	/// </summary>
	public enum TreeRuleNameVisibility
	{
		/// <summary>
		/// Default value.  Shows the names of all rules in every Rule Set.
		/// </summary>
		All = 0,

		/// <summary>
		/// Hides the names of Rule Sets with reserved events.
		/// </summary>
		HideReserved = 1,

		/// <summary>
		/// Hides the names of all rules in every Rule Set.
		/// </summary>
		None = 2
	}
}
