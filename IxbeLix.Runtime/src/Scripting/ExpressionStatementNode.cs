/*
 * Wraps a single expression used as a statement. It compiles the expression after recording its
 * span in the runtime script information and prints it followed by a semicolon. It never reports a
 * return value, and Recover substitutes a NullExpressionNode for a missing expression.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;

	using IxbeLix.Runtime.Engine.Compiler;
	using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal class ExpressionStatementNode : StatementNode
	{
		private ExpressionNode _expr;

		public ExpressionStatementNode(ExpressionNode expr)
		{
			_expr = expr;
		}

		public override bool HasReturnValue
		{
			get { return false; }
		}

		public override bool IsNil
		{
			get
			{
				return _expr == null;
			}
		}

		internal ExpressionNode Expr
		{
			get { return _expr; }
		}

		public override Expression GetExpression(ScriptCompiler compiler)
		{
			if (_cachedExpression == null)
			{
				// The span is assigned first, so the runtime script information's SourceLocation
				// holds this statement's span while the expression runs. The result is cached like
				// in the base class.
				_cachedExpression = Expression.Block(
					Expression.Assign(ExpressionFactory.Property<RuntimeScriptInformation>(compiler.RuntimeScriptInfoExpr, rsi => rsi.SourceLocation), Expression.Constant(this.Span)),
					this._GetExpression(compiler));
			}
			return _cachedExpression;
		}

		protected override Expression _GetExpression(ScriptCompiler compiler)
		{
			return _expr.GetExpression(compiler);
		}

		public override void _ToTScript(Buffer buffer, TScriptWriterContext context)
		{
			buffer.Append(string.Empty, true);
			_expr.ToTScript(buffer, context);
			// Trailing whitespace left by the expression is removed so the semicolon directly
			// follows it.
			buffer.RemoveTrailingWhitespace();
			buffer.Append(";\r\n");
		}

		[ExcludeFromCodeCoverage]
		internal override void Recover()
		{
			if (this.IsNil) this._expr = new NullExpressionNode();
		}

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitExpression(this);
		}
	}
}
