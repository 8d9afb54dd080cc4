/*
 * Rule element contract that also reports which rule action type it is.
 */
namespace IxbeLix.Repository
{
	using RuleElements;

	public interface IRuleActionDef : IRuleElementDef
	{
		RuleActionType RuleActionType { get; }
	}
}
