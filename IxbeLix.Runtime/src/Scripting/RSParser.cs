using System;
using System.Collections.Generic;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;

namespace IxbeLix.Runtime.Scripting
{
	/// <summary>
	/// Parser of the rule script language, written by hand (recursive descent) on the ANTLR 3
	/// runtime. It builds an ANTLR AST whose node types are the token types below; <see cref="RSTree"/>
	/// walks that AST into the script nodes.
	/// </summary>
	/// <remarks>
	/// The language, JavaScript-like:
	/// statements: block, var, if/else, while, do/while, for (init; cond; step), for (var x = source),
	/// switch/case/default, try/catch/finally, return, break, continue, throw, expression;
	/// expressions by rising precedence: comma, assignment (= += -= *= /= %= &amp;= |= ^= &lt;&lt;= &gt;&gt;=),
	/// ?:, ||, &amp;&amp;, |, ^, &amp;, == != === !==, &lt; &gt; &lt;= &gt;= instanceof, &lt;&lt; &gt;&gt;, + -, * / %,
	/// unary ! ~ - ++ -- typeof, postfix ++ --, member . [] and call (), then identifiers, this,
	/// literals (numbers, hex, 'text' or "text", #date#, true, false, null), [ collection ],
	/// { key : value } objects and function [name]( args ) { body }.
	/// </remarks>
	internal class RSParser : Parser
	{
		#region Token types

		/// <summary>
		/// -1 is the ANTLR end-of-input type, which LA returns past the last token.
		/// </summary>
		public const int EOF = -1;
		public const int IDENTIFIER = 4;
		public const int INTEGER_LITERAL = 5;
		public const int DECIMAL_LITERAL = 6;
		public const int HEX_LITERAL = 7;
		public const int STRING_LITERAL = 8;
		public const int DATE_LITERAL = 9;
		// keywords
		public const int VAR = 10;
		public const int FUNCTION = 11;
		public const int IF = 12;
		public const int ELSE = 13;
		public const int FOR = 14;
		public const int WHILE = 15;
		public const int DO = 16;
		public const int SWITCH = 17;
		public const int CASE = 18;
		public const int DEFAULT = 19;
		public const int BREAK = 20;
		public const int CONTINUE = 21;
		public const int RETURN = 22;
		public const int THROW = 23;
		public const int TRY = 24;
		public const int CATCH = 25;
		public const int FINALLY = 26;
		public const int THIS = 27;
		public const int TYPEOF = 28;
		public const int INSTANCEOF = 29;
		public const int TRUE = 30;
		public const int FALSE = 31;
		public const int NULL = 32;
		// punctuation and operators
		public const int LBRACE = 33;
		public const int RBRACE = 34;
		public const int LPAREN = 35;
		public const int RPAREN = 36;
		public const int LBRACK = 37;
		public const int RBRACK = 38;
		public const int SEMI = 39;
		public const int COMMA = 40;
		public const int DOT = 41;
		public const int COLON = 42;
		public const int QUESTION = 43;
		public const int ASSIGN = 44;
		public const int ADD_ASSIGN = 45;
		public const int SUB_ASSIGN = 46;
		public const int MUL_ASSIGN = 47;
		public const int DIV_ASSIGN = 48;
		public const int MOD_ASSIGN = 49;
		public const int AND_ASSIGN = 50;
		public const int OR_ASSIGN = 51;
		public const int XOR_ASSIGN = 52;
		public const int SHL_ASSIGN = 53;
		public const int SHR_ASSIGN = 54;
		public const int OR = 55;
		public const int AND = 56;
		public const int PIPE = 57;
		public const int CARET = 58;
		public const int AMP = 59;
		public const int EQUAL = 60;
		public const int NOT_EQUAL = 61;
		public const int STRICT_EQUAL = 62;
		public const int STRICT_NOT_EQUAL = 63;
		public const int LESS = 64;
		public const int GREATER = 65;
		public const int LESS_EQUAL = 66;
		public const int GREATER_EQUAL = 67;
		public const int SHL = 68;
		public const int SHR = 69;
		public const int PLUS = 70;
		public const int MINUS = 71;
		public const int STAR = 72;
		public const int SLASH = 73;
		public const int PERCENT = 74;
		public const int NOT = 75;
		public const int TILDE = 76;
		public const int INC = 77;
		public const int DEC = 78;
		// imaginary tokens of the AST
		public const int PROGRAM = 79;
		public const int BLOCK = 80;
		public const int EXPR_STMT = 81;
		public const int FOR_ITER = 82;
		public const int FOR_STEP = 83;
		public const int COMMA_EXPR = 84;
		public const int NEGATE = 85;
		public const int POST_INC = 86;
		public const int POST_DEC = 87;
		public const int INDEX = 88;
		public const int CALL = 89;
		public const int ARGS = 90;
		public const int PARAMS = 91;
		public const int OBJECT = 92;
		public const int PROPERTY = 93;
		public const int COLLECTION = 94;
		public const int NIL = 95;

		/// <summary>
		/// Indexed by token type. The first four entries fill ANTLR's types 0 to 3, so IDENTIFIER
		/// (4) lands at index 4. A new constant needs an entry at the same index, because Match and
		/// List read names from here.
		/// </summary>
		public static readonly string[] tokenNames =
		{
			"<invalid>", "<EOR>", "<DOWN>", "<UP>",
			"IDENTIFIER", "INTEGER_LITERAL", "DECIMAL_LITERAL", "HEX_LITERAL", "STRING_LITERAL", "DATE_LITERAL",
			"'var'", "'function'", "'if'", "'else'", "'for'", "'while'", "'do'", "'switch'", "'case'", "'default'",
			"'break'", "'continue'", "'return'", "'throw'", "'try'", "'catch'", "'finally'", "'this'", "'typeof'",
			"'instanceof'", "'true'", "'false'", "'null'",
			"'{'", "'}'", "'('", "')'", "'['", "']'", "';'", "','", "'.'", "':'", "'?'",
			"'='", "'+='", "'-='", "'*='", "'/='", "'%='", "'&='", "'|='", "'^='", "'<<='", "'>>='",
			"'||'", "'&&'", "'|'", "'^'", "'&'", "'=='", "'!='", "'==='", "'!=='", "'<'", "'>'", "'<='", "'>='",
			"'<<'", "'>>'", "'+'", "'-'", "'*'", "'/'", "'%'", "'!'", "'~'", "'++'", "'--'",
			"PROGRAM", "BLOCK", "EXPR_STMT", "FOR_ITER", "FOR_STEP", "COMMA_EXPR", "NEGATE", "POST_INC", "POST_DEC",
			"INDEX", "CALL", "ARGS", "PARAMS", "OBJECT", "PROPERTY", "COLLECTION", "NIL"
		};

		#endregion

		#region Keywords

		/// <summary>
		/// Keyword text to token type, matched exactly.
		/// </summary>
		internal static readonly Dictionary<string, int> KeywordTypes = new Dictionary<string, int>(StringComparer.Ordinal)
		{
			{ "var", VAR }, { "function", FUNCTION }, { "if", IF }, { "else", ELSE }, { "for", FOR },
			{ "while", WHILE }, { "do", DO }, { "switch", SWITCH }, { "case", CASE }, { "default", DEFAULT },
			{ "break", BREAK }, { "continue", CONTINUE }, { "return", RETURN }, { "throw", THROW },
			{ "try", TRY }, { "catch", CATCH }, { "finally", FINALLY }, { "this", THIS }, { "typeof", TYPEOF },
			{ "instanceof", INSTANCEOF },
		};

		/// <summary>
		/// The literal words, matched in any case (the script writer puts True, False and NULL).
		/// </summary>
		internal static readonly Dictionary<string, int> LiteralTypes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
		{
			{ "true", TRUE }, { "false", FALSE }, { "null", NULL },
		};

		/// <summary>
		/// The reserved words, which cannot name a variable, function or argument.
		/// </summary>
		public static readonly string[] Keywords = KeywordTypes.Keys.Concat(LiteralTypes.Keys).ToArray();

		#endregion

		/// <summary>
		/// Where a grammar rule started: the rule name and its first token.
		/// </summary>
		internal sealed class ParserSourceLocation
		{
			public ParserSourceLocation(string rule, IToken token)
			{
				Rule = rule;
				TokenIndex = Math.Max(token.TokenIndex, 0);
				Line = Math.Max(token.Line, 1);
				Column = Math.Max(token.CharPositionInLine, 1);
			}

			public string Rule { get; private set; }
			public int TokenIndex { get; private set; }
			public int Line { get; private set; }
			public int Column { get; private set; }
		}

		public sealed class program_return : AstParserRuleReturnScope<CommonTree, IToken>
		{
		}

		private readonly ITreeAdaptor _adaptor = new CommonTreeAdaptor();
		private readonly Stack<ParserSourceLocation> _parseStack = new Stack<ParserSourceLocation>();

		public RSParser(ITokenStream input)
			: base(input)
		{
		}

		public RSParser(ITokenStream input, RecognizerSharedState state)
			: base(input, state)
		{
		}

		public override string[] TokenNames
		{
			get { return tokenNames; }
		}

		public override string GrammarFileName
		{
			get { return "RS.g"; }
		}

		/// <summary>
		/// With recovery on, a statement that fails to parse becomes an error node and parsing goes
		/// on after it; otherwise the first syntax error is thrown.
		/// </summary>
		public bool RecoverAST { get; set; }

		/// <summary>
		/// The rules being parsed, innermost first. A rule is left on the stack when it fails.
		/// </summary>
		public IEnumerable<ParserSourceLocation> ParseStack
		{
			get { return _parseStack; }
		}

		#region Rules

		// program : statement* EOF
		public program_return program()
		{
			var retval = new program_return { Start = input.LT(1) };
			Enter("program");
			// For an empty script the root takes the position of the end-of-file token.
			var root = Imaginary(PROGRAM, input.LT(1), "PROGRAM");
			while (input.LA(1) != EOF)
				AddStatement(root, RBRACE);
			retval.Stop = input.LT(-1);
			retval.Tree = Finish(root, retval.Start);
			Leave();
			return retval;
		}

		// Parses one statement into parent; with recovery on a failed statement becomes an error
		// node and the tokens up to the next ';' (or the closing token) are skipped.
		private void AddStatement(CommonTree parent, int closing)
		{
			var start = input.LT(1);
			// Rules that throw never reach Leave; the depth lets recovery pop exactly their
			// entries.
			var depth = _parseStack.Count;
			try
			{
				var stmt = statement();
				if (stmt != null)
					parent.AddChild(stmt);
			}
			catch (RecognitionException re)
			{
				if (!RecoverAST)
					throw;
				// Entries pushed by the failed statement are removed, so the stack is as it would
				// be after a normal return.
				while (_parseStack.Count > depth)
					_parseStack.Pop();
				// Counted, so a recovered error still shows in the syntax error count.
				state.syntaxErrors++;
				var stop = input.LT(-1) ?? start;
				// If nothing of this statement was consumed, LT(-1) is an earlier token, and the
				// error node spans only the start token.
				parent.AddChild((ITree)_adaptor.ErrorNode(input, start, stop.TokenIndex < start.TokenIndex ? start : stop, re));
				// At least one token must go when nothing was consumed. For example, with a stray
				// ')' at statement start the enclosing loop would otherwise retry it forever.
				if (input.Index == start.TokenIndex && input.LA(1) != EOF)
					input.Consume();
				// Skipping stops before the closing token or end of input, so the enclosing block
				// can still match its '}'. A ';' is consumed as the end of the failed statement.
				while (input.LA(1) != EOF && input.LA(1) != SEMI && input.LA(1) != closing)
					input.Consume();
				if (input.LA(1) == SEMI)
					input.Consume();
			}
		}

		private CommonTree statement()
		{
			var start = input.LT(1);
			Enter("statement");
			CommonTree result;
			switch (input.LA(1))
			{
				case LBRACE:
					result = block();
					break;
				case VAR:
					result = variableDeclaration();
					Match(SEMI);
					break;
				case IF:
					// Children are condition, then-branch and an optional else-branch. The inner
					// statement sees ELSE first, so an else binds to the nearest if.
					result = Node(Match(IF));
					Match(LPAREN);
					result.AddChild(expression());
					Match(RPAREN);
					result.AddChild(statement());
					if (input.LA(1) == ELSE)
					{
						Match(ELSE);
						result.AddChild(statement());
					}
					break;
				case WHILE:
					result = Node(Match(WHILE));
					Match(LPAREN);
					result.AddChild(expression());
					Match(RPAREN);
					result.AddChild(statement());
					break;
				case DO:
					result = Node(Match(DO));
					result.AddChild(statement());
					Match(WHILE);
					Match(LPAREN);
					result.AddChild(expression());
					Match(RPAREN);
					Match(SEMI);
					break;
				case FOR:
					result = forStatement();
					break;
				case SWITCH:
					result = switchStatement();
					break;
				case TRY:
					result = Node(Match(TRY));
					result.AddChild(block());
					if (input.LA(1) == CATCH)
					{
						var catchNode = Node(Match(CATCH));
						Match(LPAREN);
						catchNode.AddChild(Node(Match(IDENTIFIER)));
						Match(RPAREN);
						catchNode.AddChild(block());
						result.AddChild(Finish(catchNode, catchNode.Token));
					}
					if (input.LA(1) == FINALLY)
					{
						var finallyNode = Node(Match(FINALLY));
						finallyNode.AddChild(block());
						result.AddChild(Finish(finallyNode, finallyNode.Token));
					}
					break;
				case RETURN:
					result = Node(Match(RETURN));
					// A bare "return;" has no child.
					if (input.LA(1) != SEMI)
						result.AddChild(expression());
					Match(SEMI);
					break;
				case BREAK:
				case CONTINUE:
					// The node's type is BREAK or CONTINUE, taken from the keyword token.
					result = Node(input.LT(1));
					input.Consume();
					Match(SEMI);
					break;
				case THROW:
					result = Node(Match(THROW));
					result.AddChild(expression());
					Match(SEMI);
					break;
				case SEMI:
					// An empty statement adds nothing.
					Match(SEMI);
					// Left here because the common Leave below is not reached.
					Leave();
					return null;
				default:
					result = Imaginary(EXPR_STMT, start, "EXPR_STMT");
					var expr = expression();
					result.AddChild(expr);
					// A function declaration ends with its body; the ';' after it is optional.
					if (expr.Type != FUNCTION || input.LA(1) == SEMI)
						Match(SEMI);
					break;
			}
			Leave();
			return Finish(result, start);
		}

		// block : '{' statement* '}'
		private CommonTree block()
		{
			var start = input.LT(1);
			Enter("block");
			var result = Imaginary(BLOCK, start, "BLOCK");
			Match(LBRACE);
			// The end-of-input check stops an unclosed block; Match(RBRACE) then throws.
			while (input.LA(1) != RBRACE && input.LA(1) != EOF)
				AddStatement(result, RBRACE);
			Match(RBRACE);
			Leave();
			return Finish(result, start);
		}

		// variableDeclaration : 'var' IDENTIFIER ('=' assignment)? (',' IDENTIFIER ('=' assignment)?)*
		private CommonTree variableDeclaration()
		{
			var start = input.LT(1);
			Enter("variableDeclaration");
			var result = Node(Match(VAR));
			do
			{
				// After the first declarator, a comma is required between declarators.
				if (result.ChildCount > 0)
					Match(COMMA);
				var id = Node(Match(IDENTIFIER));
				if (input.LA(1) == ASSIGN)
				{
					var assign = Node(Match(ASSIGN));
					assign.AddChild(id);
					assign.AddChild(assignment());
					result.AddChild(Finish(assign, id.Token));
				}
				else
					result.AddChild(id);
			} while (input.LA(1) == COMMA);
			Leave();
			return Finish(result, start);
		}

		// forStatement : 'for' '(' 'var' IDENTIFIER '=' expression ')' statement
		//              | 'for' '(' (variableDeclaration | expression)? ';' expression? ';' expression? ')' statement
		private CommonTree forStatement()
		{
			var start = input.LT(1);
			Enter("forStatement");
			Match(FOR);
			Match(LPAREN);
			CommonTree result;
			CommonTree init = null;
			if (input.LA(1) == VAR)
				init = variableDeclaration();
			else if (input.LA(1) != SEMI)
				init = expression();

			// Only a single declarator with an initializer, directly followed by ')', makes
			// FOR_ITER. For example, "for (var x = list) s" gives FOR_ITER(VAR(x), list, s), while
			// "for (var i = 0; i < n; i++) s" gives FOR_STEP(VAR(ASSIGN(i, 0)), cond, step, s).
			if (init != null && init.Type == VAR && init.ChildCount == 1 && init.GetChild(0).Type == ASSIGN && input.LA(1) == RPAREN)
			{
				// for ( var x = source ): x takes each item of source in turn.
				var assign = (CommonTree)init.GetChild(0);
				// A new VAR node holds only the identifier; the initializer becomes the FOR_ITER
				// source.
				var decl = Node(init.Token);
				decl.AddChild(assign.GetChild(0));
				result = Imaginary(FOR_ITER, start, "FOR_ITER");
				result.AddChild(Finish(decl, init.Token));
				result.AddChild(assign.GetChild(1));
			}
			else
			{
				result = Imaginary(FOR_STEP, start, "FOR_STEP");
				// FOR_STEP always has four children: init, condition, step and body. An absent
				// part is NIL so the positions stay fixed.
				result.AddChild(init ?? Nil());
				Match(SEMI);
				result.AddChild(input.LA(1) != SEMI ? expression() : Nil());
				Match(SEMI);
				result.AddChild(input.LA(1) != RPAREN ? expression() : Nil());
			}
			Match(RPAREN);
			result.AddChild(statement());
			Leave();
			return Finish(result, start);
		}

		// switchStatement : 'switch' '(' expression ')' '{' ('case' expression ':' statement* | 'default' ':' statement*)* '}'
		private CommonTree switchStatement()
		{
			var start = input.LT(1);
			Enter("switchStatement");
			var result = Node(Match(SWITCH));
			Match(LPAREN);
			result.AddChild(expression());
			Match(RPAREN);
			Match(LBRACE);
			// A clause is CASE(expr, statements...) or DEFAULT(statements...). A statement before
			// the first case makes the final Match(RBRACE) throw.
			while (input.LA(1) == CASE || input.LA(1) == DEFAULT)
			{
				var clauseStart = input.LT(1);
				var clause = Node(clauseStart);
				input.Consume();
				if (clauseStart.Type == CASE)
					clause.AddChild(expression());
				Match(COLON);
				while (input.LA(1) != CASE && input.LA(1) != DEFAULT && input.LA(1) != RBRACE && input.LA(1) != EOF)
					AddStatement(clause, RBRACE);
				result.AddChild(Finish(clause, clauseStart));
			}
			Match(RBRACE);
			Leave();
			return Finish(result, start);
		}

		// expression : assignment (',' assignment)*
		private CommonTree expression()
		{
			var start = input.LT(1);
			Enter("expression");
			var first = assignment();
			// A single expression is returned unwrapped; COMMA_EXPR appears only with two or more
			// parts.
			if (input.LA(1) != COMMA)
			{
				Leave();
				return first;
			}
			var result = Imaginary(COMMA_EXPR, start, "COMMA_EXPR");
			result.AddChild(first);
			while (input.LA(1) == COMMA)
			{
				Match(COMMA);
				result.AddChild(assignment());
			}
			Leave();
			return Finish(result, start);
		}

		// assignment : conditional (assignmentOperator assignment)?
		private CommonTree assignment()
		{
			var start = input.LT(1);
			var lhs = conditional();
			// This relies on ASSIGN through SHR_ASSIGN being the contiguous types 44 to 54;
			// renumbering them breaks the test.
			if (input.LA(1) < ASSIGN || input.LA(1) > SHR_ASSIGN)
				return lhs;
			var result = Node(input.LT(1));
			input.Consume();
			result.AddChild(lhs);
			// The right side recurses, so "a = b = c" gives ASSIGN(a, ASSIGN(b, c)).
			result.AddChild(assignment());
			return Finish(result, start);
		}

		// conditional : logicalOr ('?' assignment ':' assignment)?
		private CommonTree conditional()
		{
			var start = input.LT(1);
			var condition = Binary(0);
			if (input.LA(1) != QUESTION)
				return condition;
			var result = Node(Match(QUESTION));
			result.AddChild(condition);
			// Both branches are assignments, so a comma inside a branch needs parentheses.
			result.AddChild(assignment());
			Match(COLON);
			result.AddChild(assignment());
			return Finish(result, start);
		}

		// The binary operators by rising precedence; each level is left associative.
		private static readonly int[][] BinaryLevels =
		{
			new[] { OR },
			new[] { AND },
			new[] { PIPE },
			new[] { CARET },
			new[] { AMP },
			new[] { EQUAL, NOT_EQUAL, STRICT_EQUAL, STRICT_NOT_EQUAL },
			new[] { LESS, GREATER, LESS_EQUAL, GREATER_EQUAL, INSTANCEOF },
			new[] { SHL, SHR },
			new[] { PLUS, MINUS },
			new[] { STAR, SLASH, PERCENT },
		};

		/// <summary>
		/// level indexes BinaryLevels; one past the last level goes to unary. The loop folds left,
		/// so "a - b - c" gives MINUS(MINUS(a, b), c).
		/// </summary>
		private CommonTree Binary(int level)
		{
			if (level == BinaryLevels.Length)
				return unary();
			var start = input.LT(1);
			var result = Binary(level + 1);
			while (Array.IndexOf(BinaryLevels[level], input.LA(1)) >= 0)
			{
				var op = Node(input.LT(1));
				input.Consume();
				op.AddChild(result);
				op.AddChild(Binary(level + 1));
				// Each operator node spans from the first token of its leftmost operand.
				result = Finish(op, start);
			}
			return result;
		}

		// unary : ('!' | '~' | '-' | '+' | '++' | '--' | 'typeof') unary | postfix
		private CommonTree unary()
		{
			var start = input.LT(1);
			CommonTree result;
			switch (input.LA(1))
			{
				case NOT:
				case TILDE:
				case INC:
				case DEC:
				case TYPEOF:
					// Prefix ++ and -- keep the INC and DEC types, so they are distinct from
					// POST_INC and POST_DEC.
					result = Node(start);
					break;
				case MINUS:
					// Unary minus becomes NEGATE with one child, so it is not confused with binary
					// MINUS, which has two.
					result = Imaginary(NEGATE, start, "NEGATE");
					break;
				case PLUS:
					// Unary plus leaves no node; "+x" yields the tree of x.
					input.Consume();
					return unary();
				default:
					return postfix();
			}
			input.Consume();
			result.AddChild(unary());
			return Finish(result, start);
		}

		// postfix : member ('++' | '--')?
		private CommonTree postfix()
		{
			var start = input.LT(1);
			var operand = member();
			if (input.LA(1) != INC && input.LA(1) != DEC)
				return operand;
			// Only one postfix operator is taken; a second "++" is left for the caller.
			var result = Imaginary(input.LA(1) == INC ? POST_INC : POST_DEC, input.LT(1), input.LT(1).Text);
			input.Consume();
			result.AddChild(operand);
			return Finish(result, start);
		}

		// member : primary ('.' IDENTIFIER | '[' expression ']' | '(' (assignment (',' assignment)*)? ')')*
		private CommonTree member()
		{
			var start = input.LT(1);
			var result = primary();
			while (true)
			{
				CommonTree next;
				switch (input.LA(1))
				{
					case DOT:
						// Suffixes chain left to right: "a.b[c](d)" gives CALL(INDEX(DOT(a, b),
						// c), ARGS(d)).
						next = Node(Match(DOT));
						next.AddChild(result);
						next.AddChild(Node(Match(IDENTIFIER)));
						break;
					case LBRACK:
						next = Imaginary(INDEX, Match(LBRACK), "INDEX");
						next.AddChild(result);
						next.AddChild(expression());
						Match(RBRACK);
						break;
					case LPAREN:
						// The CALL node takes the position of its '('; List consumes it.
						next = Imaginary(CALL, input.LT(1), "CALL");
						next.AddChild(result);
						next.AddChild(List(ARGS, LPAREN, RPAREN, assignment));
						break;
					default:
						return result;
				}
				result = Finish(next, start);
			}
		}

		private CommonTree primary()
		{
			var start = input.LT(1);
			Enter("primary");
			CommonTree result;
			switch (input.LA(1))
			{
				case IDENTIFIER:
				case THIS:
				case TRUE:
				case FALSE:
				case NULL:
				case INTEGER_LITERAL:
				case DECIMAL_LITERAL:
				case HEX_LITERAL:
				case STRING_LITERAL:
				case DATE_LITERAL:
					result = Node(start);
					input.Consume();
					break;
				case LPAREN:
					Match(LPAREN);
					result = expression();
					Match(RPAREN);
					// Parentheses add no node; the inner tree is returned as it is.
					Leave();
					return result;
				case LBRACK:
					// A '[' here starts a collection; a '[' after a primary is an index, handled
					// in member.
					result = List(COLLECTION, LBRACK, RBRACK, assignment);
					break;
				case LBRACE:
					// A '{' at statement start goes to block first, so an expression statement
					// cannot begin with an object literal.
					result = List(OBJECT, LBRACE, RBRACE, property);
					break;
				case FUNCTION:
					result = function();
					break;
				default:
					throw new NoViableAltException(string.Format("no viable alternative at input '{0}'", start.Text), "primary", 0, 0, input);
			}
			Leave();
			return Finish(result, start);
		}

		// property : (IDENTIFIER | STRING_LITERAL) ':' assignment
		private CommonTree property()
		{
			var start = input.LT(1);
			var result = Imaginary(PROPERTY, start, "PROPERTY");
			if (input.LA(1) == STRING_LITERAL)
				result.AddChild(Node(Match(STRING_LITERAL)));
			else
				result.AddChild(Node(Match(IDENTIFIER)));
			Match(COLON);
			result.AddChild(assignment());
			return Finish(result, start);
		}

		// function : 'function' IDENTIFIER? '(' (IDENTIFIER (',' IDENTIFIER)*)? ')' block
		private CommonTree function()
		{
			var start = input.LT(1);
			Enter("function");
			var result = Node(Match(FUNCTION));
			// An anonymous function gets a NIL name, so the children are always name, PARAMS and
			// body.
			result.AddChild(input.LA(1) == IDENTIFIER ? Node(Match(IDENTIFIER)) : Nil());
			result.AddChild(List(PARAMS, LPAREN, RPAREN, () => Node(Match(IDENTIFIER))));
			result.AddChild(block());
			Leave();
			return Finish(result, start);
		}

		#endregion

		#region Helpers

		// open (item (',' item)*)? close, as one node of the given type
		private CommonTree List(int type, int open, int close, Func<CommonTree> item)
		{
			var start = input.LT(1);
			// The node text is the type's name from tokenNames, such as "ARGS" for type 90.
			var result = Imaginary(type, start, tokenNames[type]);
			Match(open);
			if (input.LA(1) != close)
			{
				result.AddChild(item());
				while (input.LA(1) == COMMA)
				{
					Match(COMMA);
					result.AddChild(item());
				}
			}
			Match(close);
			return Finish(result, start);
		}

		/// <summary>
		/// Consumes the next token if it has the given type; otherwise throws a
		/// MismatchedTokenException.
		/// </summary>
		private IToken Match(int type)
		{
			var token = input.LT(1);
			if (token.Type != type)
			{
				throw new MismatchedTokenException(
					string.Format("mismatched input '{0}' expecting {1}", token.Text, type == EOF ? "<EOF>" : tokenNames[type]),
					type, input, tokenNames);
			}
			input.Consume();
			return token;
		}

		private CommonTree Node(IToken token)
		{
			return new CommonTree(token);
		}

		private CommonTree Imaginary(int type, IToken start, string text)
		{
			// The imaginary token copies the start token's position, so locations and error spans
			// point at real text.
			return new CommonTree(new CommonToken(type, text)
			{
				Line = start.Line,
				CharPositionInLine = start.CharPositionInLine,
				TokenIndex = start.TokenIndex,
				StartIndex = start.StartIndex,
				StopIndex = start.StopIndex
			});
		}

		private CommonTree Nil()
		{
			// NIL takes the position of the next token because it stands for input that is absent.
			return Imaginary(NIL, input.LT(1), "NIL");
		}

		// The tree spans the tokens from start to the last one consumed.
		private CommonTree Finish(CommonTree tree, IToken start)
		{
			var stop = input.LT(-1);
			tree.TokenStartIndex = start.TokenIndex;
			// When nothing was consumed since start (stop null or earlier), the span collapses to
			// the start token.
			tree.TokenStopIndex = stop != null && stop.TokenIndex >= start.TokenIndex ? stop.TokenIndex : start.TokenIndex;
			return tree;
		}

		private void Enter(string rule)
		{
			_parseStack.Push(new ParserSourceLocation(rule, input.LT(1)));
		}

		private void Leave()
		{
			// Every Leave must pair with an Enter on the same path; Stack.Pop throws on an empty
			// stack.
			_parseStack.Pop();
		}

		#endregion
	}
}
