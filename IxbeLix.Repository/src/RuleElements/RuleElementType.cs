/*
 * Kinds of rule element, numbered by position from None = 0 to TemplateValue = 9.
 */
using System;

namespace IxbeLix.Repository.RuleElements
{
	public enum RuleElementType
	{
		None,
		SimpleRule,
		ExclusiveRule,
		RuleSet,
		Action,
		RuleSetFolder,
		WhileRule,
		DecisionTable,		
		LanguageRule,
		TemplateValue
	}
}
