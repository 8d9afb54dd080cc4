namespace IxbeLix.Repository
{
	/// <summary>
	/// Handles the Definition Changed event.
	/// </summary>
	public delegate void RuleRepositoryDefChangeEventHandler(object sender, RuleRepositoryDefChangeEventArgs e);
}
