namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// A rule flow element that executes something (a rule set, a member rule set or a workflow).
	/// </summary>
	public interface IRuleFlowAction : IRuleFlowElement
	{
	}
}
