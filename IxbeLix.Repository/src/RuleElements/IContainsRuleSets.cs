using System.ComponentModel;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Container containing a RuleSets collection.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public interface IContainsRuleSets : IContainsRuleElements
	{
		/// <summary>
		/// Gets or sets the rule sets.
		/// </summary>
		/// <value>The rule sets.</value>
		RuleSetDefBaseCollection RuleSets { get; set; }

		/// <summary>
		/// Returns a list of all rulesets in this object and its children.
		/// </summary>
		/// <returns></returns>
		RuleSetDef[] GetAllRuleSets();
	}
}
