using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// A rule set whose rules form a rule flow.
	/// </summary>
	public interface IRuleFlow : IRuleSetDef
	{
	}
}
