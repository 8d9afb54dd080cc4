/*
 * Groups language keywords by role, such as modifiers, declarators, control flow, operators,
 * built-in types and LINQ.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public enum KeywordCategory
	{
		General,
		Reserved,
		Contextual,
		Declarator,
		ClassModifier,
		MemberModifier,
		FunctionModifier,
		ParameterModifier,
		ControlFlow,
		Operator,
		Function,
		BuiltInType,
		FileExtension,
		Linq
	}
}
