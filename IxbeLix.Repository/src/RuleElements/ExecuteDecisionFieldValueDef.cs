/*
 * Models one value that an execute-decision action writes into a decision. Name identifies the
 * decision field, and Value holds the expression whose result is written to it. Text search
 * reports a case-insensitive match in that expression. Refactoring keeps Name in step when the
 * matching field of the targeted decision is renamed, and then updates the expression.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Decisions;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// Defines an individual written value to an Decision
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public sealed class ExecuteDecisionFieldValueDef : RuleRepositoryDefBase
	{
		public ExecuteDecisionFieldValueDef() { }

		public ExecuteDecisionFieldValueDef(string name) : base(name)
		{
		}

		public ExecuteDecisionFieldValueDef(string name, string valueExpression):base(name)
		{
			Value.FormulaText = valueExpression;
		}

		CalcDef _value;

		/// <summary>
		/// Defines the expression used to write the value to the Decision.
		/// </summary>
		public CalcDef Value
		{
			// Created on first read, with this def as parent. Callers never get null, even after
			// the setter was given null.
			get { return _value ?? (_value = new CalcDef(this)); }
			set
			{
				_value = value;
                _value?.SetParent(this);
			}
		}
		public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
		{
			RuleTextSearchContext methodResult = base.ContainsText(searchMode, searchText, recurseIntoChildren);

			if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
			{
				// OrdinalIgnoreCase makes the match case-insensitive without lowercasing either
				// string. The Expressions flag is added on top of whatever the base search found.
				if (Value.FormulaText.IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0) methodResult |= RuleTextSearchContext.Expressions;
			}

			return methodResult;
		}
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			// A read-only catalog ends the method here, so neither Name nor the Value expression
			// is changed.
			if(CatalogState.IsReadOnly()) return;

			switch (e.RefactorType)
			{
				case RuleRefactorType.DefRenaming:
					DefNameRefactorEventArgs thisE = (DefNameRefactorEventArgs) e;

					// The rename applies only if all of these hold. A decision field was renamed.
					// Its decision's name equals the parent action's Decision text exactly. This
					// def still carries the old name. For example, renaming field Total to Sum on
					// decision Pricing renames a def named Total under an action that targets
					// Pricing.
					if (thisE.Def is DecisionFieldDef decisionFieldDef)
					{
						if (decisionFieldDef.Parent is DecisionDef decision)
						{
							if (Parent is ExecuteDecisionActionDef parent)
							{
								if (decision.Name.Equals(parent.Decision.FormulaText, StringComparison.Ordinal))
								{
									if (Name.Equals(thisE.OldName, StringComparison.Ordinal))
									{
										Name = thisE.NewName;
									}
								}
							}
						}
					}
					break;
				}
		
			// Runs for every refactor type, after any rename, so references inside the value
			// expression are updated as well.
			ChangeCalcExpressionAsNeeded(Value, e);
		}
	}
}
