/*
 * Base for statements. GetExpression compiles a statement once, caches it, and puts an assignment
 * of the statement's span to the runtime script information's SourceLocation in front of it.
 * Subclasses supply the body through _GetExpression and report HasReturnValue.
 */
namespace IxbeLix.Runtime.Scripting
{
	using System.Diagnostics.CodeAnalysis;
	using System.Linq.Expressions;
    using IxbeLix.Runtime.Engine.Compiler;
    using IxbeLix.Runtime.Scripting.IntelliSense.Parser;

	internal abstract class StatementNode : Node
	{
		/// <summary>
		/// This stays null until the first GetExpression call. Subclasses that override
		/// GetExpression reuse it for their own caching.
		/// </summary>
		protected Expression _cachedExpression;

		public abstract bool HasReturnValue { get; }

		public virtual Expression GetExpression(ScriptCompiler compiler)
		{
			if (_cachedExpression == null)
			{
				_cachedExpression = Expression.Block(Expression.Assign(ExpressionFactory.Property<RuntimeScriptInformation>(compiler.RuntimeScriptInfoExpr, rsi => rsi.SourceLocation), Expression.Constant(this.Span)), this._GetExpression(compiler));
			}
			return _cachedExpression;
		}

		protected abstract Expression _GetExpression(ScriptCompiler compiler);

		internal override Node Accept(AbstractSyntaxTreeVisitor visitor)
		{
			return visitor.VisitStatement(this);
		}
	}
}
