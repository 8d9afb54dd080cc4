using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.RuleFlow
{
	/// <summary>
	/// Rule Flow Condition.
	/// </summary>
	public interface IRuleFlowCondition :
		IRuleFlowElement,
		IRuleElementDef,
		IContainsRuleElements
	{
		/// <summary>
		/// Gets the calc.
		/// </summary>
		/// <value>The calc.</value>
		CalcDef Condition { get; }

		/// <summary>
		/// Gets the true rule elements.
		/// </summary>
		/// <value>The true rule elements.</value>
		RuleElementDefCollection TrueRules { get; }

		/// <summary>
		/// Gets the false rule elements.
		/// </summary>
		/// <value>The false rule elements.</value>
		RuleElementDefCollection FalseRules { get; }

		/// <summary>
		/// Determines whether the condition contains exclusive rules.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance has exclusive rules; otherwise, <c>false</c>.
		/// </value>
		bool IsExclusive { get; }
	}
}
