/*
 * An expression node for reading a named stack value. It carries a parameter that supplies its
 * name, type and local.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Compiler
{

	[DebuggerDisplay("{Name}")]
	internal class StackValueExpression : Expression
	{
		private readonly ParameterExpression _parmExpr;

		/// <summary>
		/// The parameter is created here with the given type and name. Local exposes it, and
		/// LambdaInvocationDetails copies it onto the stack.
		/// </summary>
		public StackValueExpression(string name, Type type) { _parmExpr = Parameter(type, name); }

		public StackValueExpression(ParameterExpression parm) { _parmExpr = parm; }

		public string Name => _parmExpr.Name;

		public override Type Type => _parmExpr.Type;

		public override ExpressionType NodeType => ExpressionType.Extension;

		public override bool CanReduce => false;

		public ParameterExpression Local => _parmExpr;

		protected override Expression Accept(ExpressionVisitor visitor)
		{
			// The rewriter's get expression is cast back to this node's Type, so the node keeps
			// its declared type after rewriting.
			return (visitor is StackValueRewriter) ?
				((StackValueRewriter) visitor).MakeGetValue(this).EnsureCastTo(Type) :
				this;
		}

		public override string ToString() { return Name; }
	}
}
