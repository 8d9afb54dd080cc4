namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// Defines the way in which operations on a rule application should affect definition Checkouts in the catalog.
	/// </summary>
	public enum DefRefreshBehavior
	{
		/// <summary>
		/// Specifies that any associated Definitions that are referenced by the rule application should be Checked Out, even 
		/// if the referenced revision is a more recent version.
		/// </summary>
		All = 1,
		/// <summary>
		/// Specifies that the operation only Checks-Out the explicit Definitions referenced by the rule application.
		/// </summary>
		None = 2
	}
}
