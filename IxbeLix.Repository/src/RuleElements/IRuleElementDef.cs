namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A rule element: a rule, an action, a decision table or a language rule.
	/// </summary>
	public interface IRuleElementDef : IRuleRepositoryDefBase
	{
		RuleElementType RuleElementType { get; }
	}
}
