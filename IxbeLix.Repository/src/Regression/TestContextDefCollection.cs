/*
 * Collects test contexts for a rule application. Each testable entity gets an entity context, plus
 * a rule-set context for each of its explicit rule sets, and each rule set listed on the rule
 * application gets a context of its own. The collection can also be filtered to the contexts that
 * run a rule set directly.
 */
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Repository.Regression
{
	[DebuggerDisplay("{GetType().Name}: Count = {Count}")]
	[XmlTypeAttribute(Namespace="http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class TestContextDefCollection
	: DefCollectionBase<TestContextDef>
	{
		protected override TestContextDef GetNullReturnValue()
		{
			return null;
		}

		public void AddRecurse(RuleApplicationDef ruleApp)
		{
			// Entities not marked IsTestableNode contribute no contexts at all, not even for their
			// explicit rule sets.
			foreach (EntityDef entityDef in ruleApp.Entities)
				if (entityDef.IsTestableNode)
					AddRecurse(entityDef);
			foreach (RuleSetDef ruleSetDef in ruleApp.RuleSets)
				this.Add(ruleSetDef);
		}

		/// <summary>
		/// Adds the entity context first, then one context per explicit rule set. Rule sets with
		/// other fire modes are reachable only through ApplyRules on the entity.
		/// </summary>
		public void AddRecurse(EntityDef entityDef)
		{
			this.Add(entityDef);
			foreach (var ruleSetDef in entityDef.GetRuleSets())
			{
				if (ruleSetDef.FireMode == RuleSetFireMode.Explicit)
					this.Add(TestContextDef.Create(ruleSetDef));
			}
		}

		public void Add(EntityDef entityDef)
		{
			this.Add(TestContextDef.Create(entityDef));
		}

		public void Add(RuleSetDef ruleSetDef)
		{
			this.Add(TestContextDef.Create(ruleSetDef));
		}

		/// <summary>
		/// Does this context contain at least one rule set?
		/// </summary>
		public bool ContainsOneOrMoreEntityRuleSets
		{
			get
			{
				// True as soon as any context runs as EntityRuleSet; an empty collection gives
				// false.
				foreach (TestContextDef testContextDef in this)
				{
					if (testContextDef.ExecutionType == TestExecutionType.EntityRuleSet)
					{
						return true;
					}
				}
				return false;
			}
		}

		public List<TestContextDef> GetAvailableRuleSets()
		{
			// Returns a new list of the EntityRuleSet contexts, in collection order.
			var result = new List<TestContextDef>();
			foreach (TestContextDef testContextDef in this)
			{
				if (testContextDef.ExecutionType == TestExecutionType.EntityRuleSet)
				{
					result.Add(testContextDef);
				}
			}
			return result;
		}
	}
}
