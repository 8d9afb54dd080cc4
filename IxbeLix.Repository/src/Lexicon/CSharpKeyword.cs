/*
 * A Keyword for C# text: always compared case-sensitively, never hidden, and reported as
 * KeywordLanguage.CSharp; ClrKeywords creates one for each non-empty C# term.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	internal sealed class CSharpKeyword : Keyword
	{
		public CSharpKeyword(String keyword, KeywordCategory category)
			: base(keyword, category)
		{
		}

		public override Boolean IsCaseSensitive
		{
			get
			{
				return true;
			}
		}

		public override Boolean IsHidden
		{
			get
			{
				return false;
			}
		}

		public override KeywordLanguage Language
		{
			get
			{
				return KeywordLanguage.CSharp;
			}
		}
	}
}
