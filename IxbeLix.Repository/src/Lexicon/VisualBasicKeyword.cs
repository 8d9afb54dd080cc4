/*
 * A Visual Basic keyword that is case-insensitive and never hidden, with its word and category
 * handled by the base keyword.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	sealed class VisualBasicKeyword : Keyword
	{
		public VisualBasicKeyword(string keyword, KeywordCategory category) : base(keyword, category)
		{ }

		public override bool IsCaseSensitive
		{
			get { return false; }
		}

		public override bool IsHidden
		{
			get { return false; }
		}

		public override KeywordLanguage Language
		{
			get { return KeywordLanguage.VisualBasic; }
		}
	}
}
