namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Container containing a RuleElements collection.
	/// </summary>
	public interface IContainsRuleElements : IRuleRepositoryDefBase, IChild, IParent
	{
		/// <summary>
		/// Gets or sets the rule elements (SimpleRule, ExclusiveRule, If .. Then, RuleSet).
		/// </summary>
		/// <value>The rule elements.</value>
		RuleElementDefCollection RuleElements { get; set; }
	}
}
