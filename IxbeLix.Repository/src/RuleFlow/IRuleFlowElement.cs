using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// A rule element that can stand as a shape in a rule flow.
	/// </summary>
	public interface IRuleFlowElement : IRuleElementDef
	{
	}
}
