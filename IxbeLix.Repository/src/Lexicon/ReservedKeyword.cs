/*
 * A keyword in the Reserved category for the RuleSdk language; it is never hidden, and its case
 * sensitivity is fixed per instance by the constructor. ReservedWordProvider.Add creates these.
 */
using System;

namespace IxbeLix.Repository.Lexicon
{
	[Serializable]
	internal sealed class ReservedKeyword : Keyword
	{
		private readonly Boolean _isCaseSensitive;

		public ReservedKeyword(String keyword, Boolean isCaseSensitive)
			: base(keyword, KeywordCategory.Reserved)
		{
			_isCaseSensitive = isCaseSensitive;
		}

		public override Boolean IsCaseSensitive
		{
			get
			{
				return _isCaseSensitive;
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
				return KeywordLanguage.RuleSdk;
			}
		}
	}
}
