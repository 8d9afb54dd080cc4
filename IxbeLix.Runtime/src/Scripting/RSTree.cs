using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Antlr.Runtime;
using Antlr.Runtime.Tree;
using Microsoft.Scripting;

namespace IxbeLix.Runtime.Scripting
{
	/// <summary>
	/// Tree walker of the rule script language, written by hand on the ANTLR 3 runtime: it turns
	/// the AST built by <see cref="RSParser"/> into the script nodes, the program becoming one
	/// <see cref="BlockStatementNode"/>. Each node gets the source span of its tokens.
	/// </summary>
	internal class RSTree : TreeParser
	{
		public sealed class program_return : TreeRuleReturnScope<CommonTree>
		{
			public StatementNode result;
		}

		public RSTree(ITreeNodeStream input)
			: base(input)
		{
		}

		public RSTree(ITreeNodeStream input, RecognizerSharedState state)
			: base(input, state)
		{
		}

		public override string[] TokenNames
		{
			get { return RSParser.tokenNames; }
		}

		public override string GrammarFileName
		{
			get { return "RSTree.g"; }
		}

		/// <summary>
		/// The parsed tokens, which give the nodes their source spans.
		/// </summary>
		public ITokenStream OriginalTokens { get; set; }

		/// <summary>
		/// With recovery on, error nodes left by the parser are passed over and nil nodes are
		/// recovered.
		/// </summary>
		public bool RecoverAST { get; set; }

		/// <summary>
		/// With validation on, each node is validated (which also sets its span); otherwise it only
		/// gets its span.
		/// </summary>
		public bool ValidateAST { get; set; }

		/// <summary>
		/// The whole tree is walked from its root in one pass. The program block gets the root's
		/// span, as every other node gets the span of its own subtree.
		/// </summary>
		public program_return program()
		{
			var root = (CommonTree)input.TreeSource;
			var retval = new program_return { Start = root };
			retval.result = Build(new BlockStatementNode(Statements(root, 0)), root);
			return retval;
		}

		#region Statements

		/// <summary>
		/// Starts at child index from, so a case clause can skip its match value at child 0.
		/// Statements dropped as null leave no gap in the list.
		/// </summary>
		private List<StatementNode> Statements(ITree tree, int from)
		{
			var statements = new List<StatementNode>();
			for (int i = from; i < tree.ChildCount; i++)
			{
				var statement = Statement(tree.GetChild(i));
				if (statement != null)
					statements.Add(statement);
			}
			return statements;
		}

		private BlockStatementNode Block(ITree tree)
		{
			return Build(new BlockStatementNode(Statements(tree, 0)), tree);
		}

		private StatementNode Statement(ITree tree)
		{
			// Statements that failed to parse are left out; the reader reports them.
			if (tree is CommonErrorNode)
				return null;

			switch (tree.Type)
			{
				case RSParser.BLOCK:
					return Block(tree);
				case RSParser.VAR:
					return Build(new VariableDeclarationStatementNode(Enumerable.Range(0, tree.ChildCount).Select(i => Declaration(tree.GetChild(i))).ToList()), tree);
				case RSParser.EXPR_STMT:
					return Build(new ExpressionStatementNode(Expr(tree.GetChild(0))), tree);
				case RSParser.IF:
					// A third child is the else branch. With two children the statement has none.
					return Build(tree.ChildCount > 2
						? new IfStatementNode(Expr(tree.GetChild(0)), Statement(tree.GetChild(1)), Statement(tree.GetChild(2)))
						: new IfStatementNode(Expr(tree.GetChild(0)), Statement(tree.GetChild(1))), tree);
				case RSParser.WHILE:
					return Build(new WhileStatementNode(Expr(tree.GetChild(0)), Statement(tree.GetChild(1))), tree);
				case RSParser.DO:
					// Unlike while, the body is child 0 and the condition child 1.
					return Build(new DoStatementNode(Expr(tree.GetChild(1)), Statement(tree.GetChild(0))), tree);
				case RSParser.FOR_ITER:
				{
					// Children are the declaration, the iterated expression and the body. The loop
					// node and the statement share the span of the whole tree.
					var loop = Build(new ForIterationLoopNode(Expr(tree.GetChild(1))) { Declaration = Statement(tree.GetChild(0)) }, tree);
					return Build(new ForStatementNode(loop, Statement(tree.GetChild(2))), tree);
				}
				case RSParser.FOR_STEP:
				{
					var init = tree.GetChild(0);
					// The initializer is a NIL placeholder (none), a var declaration built as a
					// statement, or a plain expression.
					Node declaration = init.Type == RSParser.NIL ? null : init.Type == RSParser.VAR ? (Node)Statement(init) : Expr(init);
					var loop = Build(new ForStepLoopNode(declaration, OptionalExpr(tree.GetChild(1)), OptionalExpr(tree.GetChild(2))), tree);
					return Build(new ForStatementNode(loop, Statement(tree.GetChild(3))), tree);
				}
				case RSParser.SWITCH:
				{
					var cases = new List<CaseClauseNode>();
					DefaultClauseNode defaultClause = null;
					// Child 0 is the switch value and clauses start at 1. Cases keep source order.
					// If more than one default clause appears, the last one wins.
					for (int i = 1; i < tree.ChildCount; i++)
					{
						var clause = tree.GetChild(i);
						if (clause.Type == RSParser.CASE)
							cases.Add(Build(new CaseClauseNode { MatchValue = Expr(clause.GetChild(0)), Statements = Statements(clause, 1) }, clause));
						else
							defaultClause = Build(new DefaultClauseNode { Statements = Statements(clause, 0) }, clause);
					}
					return Build(new SwitchStatementNode(Expr(tree.GetChild(0)), cases, defaultClause), tree);
				}
				case RSParser.TRY:
				{
					CatchClauseNode catchClause = null;
					FinallyClauseNode finallyClause = null;
					// Child 0 is the try block. Any clause that is not CATCH is taken as finally,
					// and a later clause of either kind replaces an earlier one.
					for (int i = 1; i < tree.ChildCount; i++)
					{
						var clause = tree.GetChild(i);
						if (clause.Type == RSParser.CATCH)
							catchClause = Build(new CatchClauseNode(Block(clause.GetChild(1))) { ErrorVar = clause.GetChild(0).Text }, clause);
						else
							finallyClause = Build(new FinallyClauseNode(Block(clause.GetChild(0))), clause);
					}
					return Build(new TryStatementNode(Block(tree.GetChild(0)), catchClause, finallyClause), tree);
				}
				case RSParser.RETURN:
					// A bare return carries a null expression.
					return Build(new ReturnStatementNode(tree.ChildCount > 0 ? Expr(tree.GetChild(0)) : null), tree);
				case RSParser.BREAK:
					return Build(new BreakStatementNode(), tree);
				case RSParser.CONTINUE:
					return Build(new ContinueStatementNode(), tree);
				case RSParser.THROW:
					return Build(new ThrowStatementNode(Expr(tree.GetChild(0))), tree);
				default:
					throw Unexpected(tree);
			}
		}

		// A declared name, with or without its initial value.
		private ExpressionNode Declaration(ITree tree)
		{
			// In the initialized form the declared name gets the span of child 0 alone, and the
			// assignment gets the span of the whole tree.
			if (tree.Type == RSParser.ASSIGN)
				return Build(new AssignmentExpressionNode(Build(new IdentifierDeclarationExpressionNode(tree.GetChild(0).Text), tree.GetChild(0)), Expr(tree.GetChild(1))), tree);
			return Build(new IdentifierDeclarationExpressionNode(tree.Text), tree);
		}

		#endregion

		#region Expressions

		private ExpressionNode OptionalExpr(ITree tree)
		{
			return tree.Type == RSParser.NIL ? null : Expr(tree);
		}

		private List<ExpressionNode> Exprs(ITree tree)
		{
			return Enumerable.Range(0, tree.ChildCount).Select(i => Expr(tree.GetChild(i))).ToList();
		}

		private ExpressionNode Expr(ITree tree)
		{
			// MakeExpr builds the node, and only then is the span set, with recovery or validation
			// if enabled.
			return Build(MakeExpr(tree), tree);
		}

		private ExpressionNode MakeExpr(ITree tree)
		{
			switch (tree.Type)
			{
				// literals and names
				case RSParser.IDENTIFIER: return new IdentifierLookupExpressionNode(tree.Text);
				case RSParser.THIS: return new ThisExpressionNode();
				case RSParser.TRUE: return new BooleanLiteralExpressionNode(true);
				case RSParser.FALSE: return new BooleanLiteralExpressionNode(false);
				case RSParser.NULL: return new NullExpressionNode();
				case RSParser.INTEGER_LITERAL:
				{
					// An integer past the long range is kept as a decimal literal.
					long value;
					// NumberStyles.None rejects signs, spaces and separators, so only digits
					// parse. For example, 9223372036854775808 is one past long.MaxValue, so it
					// fails here and becomes a decimal literal.
					if (long.TryParse(tree.Text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
						return new IntegerLiteralExpressionNode(value);
					return new DecimalLiteralExpressionNode(tree.Text);
				}
				case RSParser.DECIMAL_LITERAL: return new DecimalLiteralExpressionNode(tree.Text);
				// The two-character prefix is cut off before the base-16 parse. Sixteen digits
				// with the top bit set come out negative, e.g. 0xFFFFFFFFFFFFFFFF gives -1. More
				// than sixteen significant digits make Convert throw OverflowException.
				case RSParser.HEX_LITERAL: return new IntegerLiteralExpressionNode(Convert.ToInt64(tree.Text.Substring(2), 16), true);
				case RSParser.STRING_LITERAL: return new StringLiteralExpressionNode(tree.Text);
				case RSParser.DATE_LITERAL: return new DateLiteralExpressionNode(tree.Text);
				case RSParser.COLLECTION: return new CollectionLiteralExpressionNode(Exprs(tree));
				case RSParser.OBJECT:
				{
					var members = new Dictionary<string, ExpressionNode>();
					for (int i = 0; i < tree.ChildCount; i++)
					{
						var property = tree.GetChild(i);
						var key = property.GetChild(0);
						// A quoted key loses its outer quotes, and only the escapes \', \" and \\
						// are undone, so 'it\'s' names the member it's. A repeated key keeps the
						// last value.
						var name = key.Type == RSParser.STRING_LITERAL ? key.Text.Substring(1, key.Text.Length - 2).Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\\\", "\\") : key.Text;
						members[name] = Expr(property.GetChild(1));
					}
					return new ObjectLiteralExpressionNode(members);
				}
				case RSParser.FUNCTION:
				{
					// Children are the name (NIL when anonymous), the parameter list and the body
					// block.
					var name = tree.GetChild(0).Type == RSParser.NIL ? null : tree.GetChild(0).Text;
					var parameters = tree.GetChild(1);
					var arguments = Enumerable.Range(0, parameters.ChildCount).Select(i => parameters.GetChild(i).Text).ToList();
					return new FunctionDeclarationExpressionNode(name, arguments, Block(tree.GetChild(2)));
				}

				// member access and calls
				case RSParser.DOT: return new PropertyMemberExpressionNode(Expr(tree.GetChild(0)), tree.GetChild(1).Text);
				case RSParser.INDEX: return new IndexMemberExpressionNode(Expr(tree.GetChild(0)), Expr(tree.GetChild(1)));
				case RSParser.CALL: return new FunctionCallExpressionNode(Expr(tree.GetChild(0)), Exprs(tree.GetChild(1)));
				case RSParser.COMMA_EXPR: return new CommaSeparatedExpressionNode(Exprs(tree));
				case RSParser.QUESTION: return new ConditionalExpressionNode(Expr(tree.GetChild(0)), Expr(tree.GetChild(1)), Expr(tree.GetChild(2)));

				// unary operators
				case RSParser.NOT: return new LogicalNotExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.TILDE: return new BitwiseNotExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.NEGATE: return new UnaryMinusExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.INC: return new IncrementExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.DEC: return new DecrementExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.TYPEOF: return new TypeOfExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.POST_INC: return new PostFixIncrementExpressionNode(Expr(tree.GetChild(0)));
				case RSParser.POST_DEC: return new PostFixDecrementExpressionNode(Expr(tree.GetChild(0)));
			}

			// Every type not handled above must be a binary node. Both operands are built before
			// the type is checked, so an unknown two-child node throws only after its children are
			// walked.
			if (tree.ChildCount != 2)
				throw Unexpected(tree);
			var lhs = Expr(tree.GetChild(0));
			var rhs = Expr(tree.GetChild(1));
			switch (tree.Type)
			{
				// assignments
				case RSParser.ASSIGN: return new AssignmentExpressionNode(lhs, rhs);
				case RSParser.ADD_ASSIGN: return new AddAssignmentExpressionNode(lhs, rhs);
				case RSParser.SUB_ASSIGN: return new SubtractAssignmentExpressionNode(lhs, rhs);
				case RSParser.MUL_ASSIGN: return new MultiplyAssignmentExpressionNode(lhs, rhs);
				case RSParser.DIV_ASSIGN: return new DivideAssignmentExpressionNode(lhs, rhs);
				case RSParser.MOD_ASSIGN: return new ModuloAssignmentExpressionNode(lhs, rhs);
				case RSParser.AND_ASSIGN: return new AndAssignmentExpressionNode(lhs, rhs);
				case RSParser.OR_ASSIGN: return new OrAssignmentExpressionNode(lhs, rhs);
				case RSParser.XOR_ASSIGN: return new XorAssignmentExpressionNode(lhs, rhs);
				case RSParser.SHL_ASSIGN: return new LeftShiftAssignmentExpressionNode(lhs, rhs);
				case RSParser.SHR_ASSIGN: return new RightShiftAssignmentExpressionNode(lhs, rhs);

				// binary operators
				case RSParser.OR: return new LogicalOrExpressionNode(lhs, rhs);
				case RSParser.AND: return new LogicalAndExpressionNode(lhs, rhs);
				case RSParser.PIPE: return new BitwiseOrExpressionNode(lhs, rhs);
				case RSParser.CARET: return new BitwiseXorExpressionNode(lhs, rhs);
				case RSParser.AMP: return new BitwiseAndExpressionNode(lhs, rhs);
				case RSParser.EQUAL: return new EqualityExpressionNode(lhs, rhs);
				case RSParser.NOT_EQUAL: return new InequalityExpressionNode(lhs, rhs);
				case RSParser.STRICT_EQUAL: return new StrictEqualityExpressionNode(lhs, rhs);
				case RSParser.STRICT_NOT_EQUAL: return new StrictInequalityExpressionNode(lhs, rhs);
				case RSParser.LESS: return new LessThanExpressionNode(lhs, rhs);
				case RSParser.GREATER: return new GreaterThanExpressionNode(lhs, rhs);
				case RSParser.LESS_EQUAL: return new LessThanOrEqualExpressionNode(lhs, rhs);
				case RSParser.GREATER_EQUAL: return new GreaterThanOrEqualExpressionNode(lhs, rhs);
				case RSParser.INSTANCEOF: return new InstanceOfExpressionNode(lhs, rhs);
				case RSParser.SHL: return new LeftShiftExpressionNode(lhs, rhs);
				case RSParser.SHR: return new RightShiftExpressionNode(lhs, rhs);
				case RSParser.PLUS: return new AddExpressionNode(lhs, rhs);
				case RSParser.MINUS: return new SubtractExpressionNode(lhs, rhs);
				case RSParser.STAR: return new MultiplyExpressionNode(lhs, rhs);
				case RSParser.SLASH: return new DivideExpressionNode(lhs, rhs);
				case RSParser.PERCENT: return new ModuloExpressionNode(lhs, rhs);
				default:
					throw Unexpected(tree);
			}
		}

		#endregion

		#region Helpers

		/// <summary>
		/// Recovery runs before validation, so validation sees the recovered node. Validate is
		/// given the span instead of the plain assignment.
		/// </summary>
		private T Build<T>(T node, ITree tree) where T : Node
		{
			var span = GetSpan(tree);
			if (RecoverAST && node.IsNil)
				node.Recover();
			if (ValidateAST)
				node.Validate(span);
			else
				node.Span = span;
			return node;
		}

		// From the start of the tree's first token to the end of its last one.
		private SourceSpan GetSpan(ITree tree)
		{
			IToken first = null, last = null;
			// Token spans are used only when both indices fall inside the token stream and stop is
			// not before start.
			if (OriginalTokens != null && tree.TokenStartIndex >= 0 && tree.TokenStopIndex >= tree.TokenStartIndex && tree.TokenStopIndex < OriginalTokens.Count)
			{
				first = OriginalTokens.Get(tree.TokenStartIndex);
				last = OriginalTokens.Get(tree.TokenStopIndex);
			}
			// Without usable tokens the span collapses to the tree's own position. A tree with no
			// line gets SourceSpan.None.
			if (first == null || first.Line < 1 || last.Line < 1)
			{
				if (tree.Line < 1)
					return SourceSpan.None;
				// Columns are clamped to at least 1, so column 0 becomes 1.
				var location = new SourceLocation(Math.Max(tree.TokenStartIndex, 0), tree.Line, Math.Max(tree.CharPositionInLine, 1));
				return new SourceSpan(location, location);
			}
			// EOF adds no width. The end index is StopIndex + 1, exclusive. A last token "foo" at
			// column 4 ends at column 7.
			var lastText = last.Type == RSParser.EOF ? string.Empty : (last.Text ?? string.Empty);
			return new SourceSpan(
				new SourceLocation(Math.Max(first.StartIndex, 0), first.Line, Math.Max(first.CharPositionInLine, 1)),
				new SourceLocation(Math.Max(last.StopIndex + 1, 0), last.Line, Math.Max(last.CharPositionInLine, 1) + lastText.Length));
		}

		/// <summary>
		/// Returned rather than thrown, so callers write "throw Unexpected(tree)" and the compiler
		/// sees the path end.
		/// </summary>
		private RecognitionException Unexpected(ITree tree)
		{
			return new RecognitionException(string.Format("unexpected node {0}", tree.Text), input)
			{
				Line = tree.Line,
				CharPositionInLine = Math.Max(tree.CharPositionInLine, 1)
			};
		}

		#endregion
	}
}
