namespace IxbeLix.Repository
{
	/// <summary>
	/// A delegate that handles a change to a managed object property
	/// </summary>
	public delegate void RuleRepositoryDefPropertyChangeEventHandler<TDef, T>(object sender, RuleRepositoryDefPropertyChangeEventArgs<TDef, T> e)
		where TDef : RuleRepositoryDefBase;
}
