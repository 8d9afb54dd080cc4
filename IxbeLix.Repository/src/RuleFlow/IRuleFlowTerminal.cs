namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// A rule flow element that ends the flow (halt).
	/// </summary>
	public interface IRuleFlowTerminal : IRuleFlowElement
	{
	}
}
