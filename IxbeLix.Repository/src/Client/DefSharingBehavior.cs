namespace IxbeLix.Repository.Client
{
	/// <summary>
	/// Defines how existing definitions should be treated by operations that create new rule applications
	/// </summary>
	public enum DefSharingBehavior
	{
		/// <summary>
		/// Specifies that any definitions in the new rule application should Shareable if they are already present
		/// in the catalog.
		/// </summary>
		Share = 1,
		/// <summary>
		/// Specifies that any definitions in the new rule application should remain private and should not be Shareable.
		/// </summary>
		None = 2
	}
}
