using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository
{
	/// <summary>
	/// Internal interface, so only types in this assembly can expose decisions through it.
	/// </summary>
	internal interface IContainsDecisions
	{
		DefCollection<DecisionDef> Decisions { get; }
	}
}
