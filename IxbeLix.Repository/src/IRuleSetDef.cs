namespace IxbeLix.Repository
{
	using System;
	using RuleElements;

	/// <summary>
	/// A rule set is itself a rule element that also holds parameters and other rule elements.
	/// </summary>
	public interface IRuleSetDef : IRuleElementDef, IContainsRuleSetParameters, IContainsRuleElements
	{
		/// <summary>
		/// Indicates if the ruleset is independent.
		/// </summary>
		Boolean IsIndependent { get; set; }
	}
}
