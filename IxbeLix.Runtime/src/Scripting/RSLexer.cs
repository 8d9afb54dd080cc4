using System;
using System.Collections.Generic;
using Antlr.Runtime;

namespace IxbeLix.Runtime.Scripting
{
	/// <summary>
	/// Lexer of the rule script language, written by hand on the ANTLR 3 runtime. Token types are
	/// the constants of <see cref="RSParser"/>. Whitespace and comments are skipped. Columns of
	/// the emitted tokens are 1-based, as script source locations are.
	/// </summary>
	internal class RSLexer : Lexer
	{
		// Longest operators first, so that the first match is the longest one.
		private static readonly KeyValuePair<string, int>[] Operators =
		{
			new KeyValuePair<string, int>("===", RSParser.STRICT_EQUAL),
			new KeyValuePair<string, int>("!==", RSParser.STRICT_NOT_EQUAL),
			new KeyValuePair<string, int>("<<=", RSParser.SHL_ASSIGN),
			new KeyValuePair<string, int>(">>=", RSParser.SHR_ASSIGN),
			new KeyValuePair<string, int>("==", RSParser.EQUAL),
			new KeyValuePair<string, int>("!=", RSParser.NOT_EQUAL),
			new KeyValuePair<string, int>("<=", RSParser.LESS_EQUAL),
			new KeyValuePair<string, int>(">=", RSParser.GREATER_EQUAL),
			new KeyValuePair<string, int>("<<", RSParser.SHL),
			new KeyValuePair<string, int>(">>", RSParser.SHR),
			new KeyValuePair<string, int>("&&", RSParser.AND),
			new KeyValuePair<string, int>("||", RSParser.OR),
			new KeyValuePair<string, int>("++", RSParser.INC),
			new KeyValuePair<string, int>("--", RSParser.DEC),
			new KeyValuePair<string, int>("+=", RSParser.ADD_ASSIGN),
			new KeyValuePair<string, int>("-=", RSParser.SUB_ASSIGN),
			new KeyValuePair<string, int>("*=", RSParser.MUL_ASSIGN),
			new KeyValuePair<string, int>("/=", RSParser.DIV_ASSIGN),
			new KeyValuePair<string, int>("%=", RSParser.MOD_ASSIGN),
			new KeyValuePair<string, int>("&=", RSParser.AND_ASSIGN),
			new KeyValuePair<string, int>("|=", RSParser.OR_ASSIGN),
			new KeyValuePair<string, int>("^=", RSParser.XOR_ASSIGN),
			new KeyValuePair<string, int>("{", RSParser.LBRACE),
			new KeyValuePair<string, int>("}", RSParser.RBRACE),
			new KeyValuePair<string, int>("(", RSParser.LPAREN),
			new KeyValuePair<string, int>(")", RSParser.RPAREN),
			new KeyValuePair<string, int>("[", RSParser.LBRACK),
			new KeyValuePair<string, int>("]", RSParser.RBRACK),
			new KeyValuePair<string, int>(";", RSParser.SEMI),
			new KeyValuePair<string, int>(",", RSParser.COMMA),
			new KeyValuePair<string, int>(".", RSParser.DOT),
			new KeyValuePair<string, int>(":", RSParser.COLON),
			new KeyValuePair<string, int>("?", RSParser.QUESTION),
			new KeyValuePair<string, int>("=", RSParser.ASSIGN),
			new KeyValuePair<string, int>("<", RSParser.LESS),
			new KeyValuePair<string, int>(">", RSParser.GREATER),
			new KeyValuePair<string, int>("+", RSParser.PLUS),
			new KeyValuePair<string, int>("-", RSParser.MINUS),
			new KeyValuePair<string, int>("*", RSParser.STAR),
			new KeyValuePair<string, int>("/", RSParser.SLASH),
			new KeyValuePair<string, int>("%", RSParser.PERCENT),
			new KeyValuePair<string, int>("&", RSParser.AMP),
			new KeyValuePair<string, int>("|", RSParser.PIPE),
			new KeyValuePair<string, int>("^", RSParser.CARET),
			new KeyValuePair<string, int>("!", RSParser.NOT),
			new KeyValuePair<string, int>("~", RSParser.TILDE),
		};

		public RSLexer()
		{
		}

		public RSLexer(ICharStream input)
			: base(input)
		{
		}

		public override string GrammarFileName
		{
			get { return "RS.g"; }
		}

		public override void mTokens()
		{
			int c = input.LA(1);

			if (char.IsWhiteSpace((char)c))
			{
				while (input.LA(1) != CharStreamConstants.EndOfFile && char.IsWhiteSpace((char)input.LA(1)))
					MatchAny();
				Skip();
				return;
			}

			if (c == '/' && input.LA(2) == '/')
			{
				// The newline is left in the input and skipped as whitespace; a comment on the
				// last line ends at end of input.
				while (input.LA(1) != CharStreamConstants.EndOfFile && input.LA(1) != '\n')
					MatchAny();
				Skip();
				return;
			}

			if (c == '/' && input.LA(2) == '*')
			{
				Match("/*");
				while (!(input.LA(1) == '*' && input.LA(2) == '/'))
				{
					// End of input inside a comment is an error; the script does not silently end
					// there.
					if (input.LA(1) == CharStreamConstants.EndOfFile)
						throw new MismatchedTokenException("unterminated comment", '*', input, null);
					MatchAny();
				}
				Match("*/");
				Skip();
				return;
			}

			if (IsIdentifierStart(c))
			{
				while (IsIdentifierPart(input.LA(1)))
					MatchAny();
				// Keywords are matched exactly; the literals true, false and null in any case.
				int keyword;
				// The lookup is on the whole word, so "iffy" stays an identifier. "True" gives
				// TRUE, but "If" gives IDENTIFIER.
				if (RSParser.KeywordTypes.TryGetValue(Text, out keyword) || RSParser.LiteralTypes.TryGetValue(Text, out keyword))
					state.type = keyword;
				else
					state.type = RSParser.IDENTIFIER;
				return;
			}

			if (c >= '0' && c <= '9')
			{
				mNumber();
				return;
			}

			if (c == '"' || c == '\'')
			{
				mString(c);
				return;
			}

			if (c == '#')
			{
				MatchAny();
				// A date literal must close on the same line. The token text keeps both '#' marks.
				while (input.LA(1) != '#')
				{
					if (input.LA(1) == CharStreamConstants.EndOfFile || input.LA(1) == '\n')
						throw new MismatchedTokenException("unterminated date literal", '#', input, null);
					MatchAny();
				}
				MatchAny();
				state.type = RSParser.DATE_LITERAL;
				return;
			}

			foreach (var op in Operators)
			{
				// For "<<=x" the three-character entry matches before "<<" and "<", giving
				// SHL_ASSIGN. Moving a shorter entry ahead of a longer one with the same start
				// would split the longer operator.
				if (LookingAt(op.Key))
				{
					Match(op.Key);
					state.type = op.Value;
					return;
				}
			}

			throw new NoViableAltException(string.Format("no viable alternative at character '{0}'", (char)c), "mTokens", 0, 0, input);
		}

		private void mNumber()
		{
			// The third character must be a hex digit, so "0x" alone lexes as INTEGER_LITERAL "0"
			// followed by IDENTIFIER "x".
			if (input.LA(1) == '0' && (input.LA(2) == 'x' || input.LA(2) == 'X') && IsHexDigit(input.LA(3)))
			{
				MatchAny();
				MatchAny();
				while (IsHexDigit(input.LA(1)))
					MatchAny();
				state.type = RSParser.HEX_LITERAL;
				return;
			}

			while (input.LA(1) >= '0' && input.LA(1) <= '9')
				MatchAny();
			state.type = RSParser.INTEGER_LITERAL;
			// A dot counts only when a digit follows, so "1.x" lexes as INTEGER_LITERAL, DOT,
			// IDENTIFIER. There is no exponent form.
			if (input.LA(1) == '.' && input.LA(2) >= '0' && input.LA(2) <= '9')
			{
				MatchAny();
				while (input.LA(1) >= '0' && input.LA(1) <= '9')
					MatchAny();
				state.type = RSParser.DECIMAL_LITERAL;
			}
		}

		private void mString(int quote)
		{
			// The token keeps its quotes and escapes; StringLiteralExpressionNode removes them.
			MatchAny();
			while (input.LA(1) != quote)
			{
				// A newline does not end a string; only the same quote or end of input does.
				if (input.LA(1) == CharStreamConstants.EndOfFile)
					throw new MismatchedTokenException("unterminated string literal", quote, input, null);
				// The backslash and the character after it are taken together, so an escaped quote
				// does not end the string.
				if (input.LA(1) == '\\')
					MatchAny();
				MatchAny();
			}
			MatchAny();
			state.type = RSParser.STRING_LITERAL;
		}

		private bool LookingAt(string s)
		{
			for (int i = 0; i < s.Length; i++)
			{
				// Past the end LA returns -1, which never equals a character, so a short remaining
				// input simply does not match.
				if (input.LA(i + 1) != s[i])
					return false;
			}
			return true;
		}

		private static bool IsIdentifierStart(int c)
		{
			// c > 0 keeps the end-of-input value -1 out of the char cast.
			return c == '_' || c == '$' || (c > 0 && char.IsLetter((char)c));
		}

		private static bool IsIdentifierPart(int c)
		{
			return IsIdentifierStart(c) || (c >= '0' && c <= '9');
		}

		private static bool IsHexDigit(int c)
		{
			return (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F');
		}

		public override IToken Emit()
		{
			var token = base.Emit();
			// ANTLR counts columns from 0; adding 1 makes a token at the start of a line report
			// column 1.
			token.CharPositionInLine += 1;
			return token;
		}

		public override IToken GetEndOfFileToken()
		{
			var token = base.GetEndOfFileToken();
			// The end-of-file token gets the same shift, so errors at end of input are 1-based
			// too.
			token.CharPositionInLine += 1;
			return token;
		}

		/// <summary>
		/// A lexing error stops the read: the script is not lexed past it. Its column is made
		/// 1-based like the tokens'.
		/// </summary>
		public override void ReportError(RecognitionException e)
		{
			e.CharPositionInLine += 1;
			throw e;
		}
	}
}
