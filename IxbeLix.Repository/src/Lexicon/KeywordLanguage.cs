/*
 * The language a keyword belongs to: C#, Visual Basic, RuleSyntax or RuleSdk.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	public enum KeywordLanguage
	{
		CSharp,
		VisualBasic,
		RuleSyntax,
		RuleSdk
	}
}
