/*
 * Tracks whether an expression's delimiters balance as its characters are fed one at a time to
 * CleanChar. Parentheses, brackets and curly brackets are net counts that can go negative, while
 * single quotes, double quotes and pound signs toggle between 0 and 1. Inside single or double
 * quotes, only the matching closing quote is looked at. After each delimiter,
 * HasUnmatchedDelimeter is recomputed from all six counts. IsClean reads that flag, and
 * CleanDesribeError turns the counts into a message.
 */
using System;

namespace IxbeLix.Repository.Expressions
{
	/// <summary>
	/// Because this is a struct, a default instance starts with all counts at zero and reads as
	/// clean. A copy keeps its own counts, so CleanChar must be called on the same variable that is
	/// later checked.
	/// </summary>
	internal struct ParserClean
	{
		#region Properties

		public bool IsClean
		{
			get { return !HasUnmatchedDelimeter; }
		}

		#endregion

		#region Cleaning Methods

		public void CleanChar(char c)
		{
			// While a single quote is open, every other character is skipped, so in 'a(b' the
			// parenthesis never reaches ParenCount.
			if (QuoteCount > 0)
			{
				// If first single quote after a command, it could get treated as if we're in quote,s
				// which result in entire expression being treated as within quotes  
				if (c == SINGLE_QUOTE_CHAR)
				{
					// QuoteCount is 1 here, so Abs(1 - 1) closes the quote back to 0.
					QuoteCount = Math.Abs(QuoteCount - 1);
					HasUnmatchedDelimeter = (QuoteCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || DblQuoteCount != 0);
				}
			}
			// Don't keep track of when within quotes
			else if (DblQuoteCount > 0)
			{
				// If first double quote after a command, it could get treated as if we're in dbl quotes,
				// which result in entire expression being treated as within quotes  
				if (c == DOUBLE_QUOTE_CHAR)
				{
					// This is the same closing step for double quotes. Single quotes inside them
					// are ignored, so "it's" leaves QuoteCount at 0.
					DblQuoteCount = Math.Abs(DblQuoteCount - 1);
					HasUnmatchedDelimeter = (DblQuoteCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0);
				}
			}
			else
			{
				// Characters other than the nine delimiters fall through with no change to any
				// count or to the flag.
				switch (c)
				{
					case PAREN_LEFT_CHAR:
						ParenCount++;
						HasUnmatchedDelimeter = (ParenCount != 0 || CurlyBracketCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case PAREN_RIGHT_CHAR:
						// Only the net count is kept, so ")(" ends at 0 and counts as balanced,
						// while a lone ")" gives -1, which is reported as a missing left
						// parenthesis.
						ParenCount--;
						HasUnmatchedDelimeter = (ParenCount != 0 || CurlyBracketCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case BRACKET_LEFT_CHAR:
						BracketCount++;
						HasUnmatchedDelimeter = (BracketCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case BRACKET_RIGHT_CHAR:
						BracketCount--;
						HasUnmatchedDelimeter = (BracketCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case CURLYBRACKET_LEFT_CHAR:
						CurlyBracketCount++;
						HasUnmatchedDelimeter = (CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case CURLYBRACKET_RIGHT_CHAR:
						CurlyBracketCount--;
						HasUnmatchedDelimeter = (CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case SINGLE_QUOTE_CHAR:
						// This is reached only with QuoteCount at 0, so it opens the quote: Abs(0
						// - 1) = 1.
						QuoteCount = Math.Abs(QuoteCount - 1);
						HasUnmatchedDelimeter = (QuoteCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || DblQuoteCount != 0);
						return;
					case POUNDSIGN_CHAR:
						// A pound sign toggles like a quote but does not suspend counting, so in
						// #(# the parenthesis still leaves ParenCount at 1.
						PoundCount = Math.Abs(PoundCount - 1);
						HasUnmatchedDelimeter = (PoundCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || QuoteCount != 0 || DblQuoteCount != 0);
						return;
					case DOUBLE_QUOTE_CHAR:
						DblQuoteCount = Math.Abs(DblQuoteCount - 1);
						HasUnmatchedDelimeter = (DblQuoteCount != 0 || CurlyBracketCount != 0 || ParenCount != 0 || BracketCount != 0 || PoundCount != 0 || QuoteCount != 0);
						return;
				}
			}
		}

		/// <summary>
		/// Builds one phrase per nonzero count in a fixed order, each ending in a space except the
		/// last; with all counts at zero the result is empty. For example, ParenCount 2 and
		/// BracketCount -1 give "Missing 2 right parenthesis Missing 1 left bracket ".
		/// </summary>
		public string CleanDesribeError()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			if (ParenCount < 0)
				sb.Append("Missing ").Append(Math.Abs(ParenCount)).Append(" left parenthesis ");
			if (ParenCount > 0)
				sb.Append("Missing ").Append(Math.Abs(ParenCount)).Append(" right parenthesis ");
			if (QuoteCount != 0)
				sb.Append("Unmatched single quote ");
			if (DblQuoteCount != 0)
				sb.Append("Unmatched double quote ");
			if (BracketCount < 0)
				sb.Append("Missing ").Append(Math.Abs(BracketCount)).Append(" left bracket ");
			if (BracketCount > 0)
				sb.Append("Missing ").Append(Math.Abs(BracketCount)).Append(" right bracket ");
			if (PoundCount != 0)
				sb.Append("Unmatched pound sign ");
			if (CurlyBracketCount < 0)
				sb.Append("Missing ").Append(Math.Abs(CurlyBracketCount)).Append(" left curly bracket ");
			if (CurlyBracketCount > 0)
				sb.Append("Missing ").Append(Math.Abs(CurlyBracketCount)).Append(" right curly bracket");

			return sb.ToString();
		}

		#endregion

		#region Private Fields

		private int ParenCount;
		private int QuoteCount;
		private int DblQuoteCount;
		private int BracketCount;
		private int PoundCount;
		private int CurlyBracketCount;

		private const char PAREN_LEFT_CHAR = '(';
		private const char PAREN_RIGHT_CHAR = ')';
		private const char BRACKET_LEFT_CHAR = '[';
		private const char BRACKET_RIGHT_CHAR = ']';
		private const char CURLYBRACKET_LEFT_CHAR = '{';
		private const char CURLYBRACKET_RIGHT_CHAR = '}';
		private const char SINGLE_QUOTE_CHAR = '\'';
		private const char DOUBLE_QUOTE_CHAR = '"';
		private const char POUNDSIGN_CHAR = '#';

		/// <summary>
		/// This public field caches the result of the counts after each delimiter. It starts false,
		/// so empty input is clean.
		/// </summary>
		public bool HasUnmatchedDelimeter;

		#endregion
	}
}
