namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Container containing a Conditions collection.
	/// </summary>
	public interface IContainsConditions : IRuleRepositoryDefBase, IChild, IParent
	{
		/// <summary>
		/// Gets or sets the conditions.
		/// </summary>
		/// <value>The conditions.</value>
		SimpleRuleDefCollection Conditions { get; set; }
	}
}
