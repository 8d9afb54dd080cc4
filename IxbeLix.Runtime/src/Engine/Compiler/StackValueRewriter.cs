/*
 * An expression visitor with no overrides of its own. Stack value nodes recognise it in their
 * Accept methods and ask it, and through it the resolver, for get and set expressions.
 */
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal class StackValueRewriter : ExpressionVisitor
	{
		private readonly IContextualStackValueResolver _resolver;

		public StackValueRewriter(IContextualStackValueResolver resolver) { _resolver = resolver; }

		public Expression MakeGetValue(StackValueExpression expr) { return _resolver.MakeGetValue(expr); }

		public Expression MakeSetValue(StackValueExpression expr, Expression rhs) { return _resolver.MakeSetValue(expr, rhs); }
	}
}
