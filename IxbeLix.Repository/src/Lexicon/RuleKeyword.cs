/*
 * A rule-syntax keyword that matches without case sensitivity and can be flagged hidden at
 * construction; the word and category pass through to the base keyword.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	sealed class RuleKeyword : Keyword
	{
		private readonly bool _isHidden;

		public RuleKeyword(string keyword, KeywordCategory category, bool isHidden) : base(keyword, category)
		{
			_isHidden = isHidden;
		}

		public override bool IsCaseSensitive
		{
			get { return false; }
		}

		public override bool IsHidden
		{
			get { return _isHidden; }
		}

		public override KeywordLanguage Language
		{
			get { return KeywordLanguage.RuleSyntax; }
		}
	}
}
