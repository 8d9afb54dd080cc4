/*
 * Records what a nested lambda needs from its surroundings and builds the expression that gives it
 * a value stack.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace IxbeLix.Runtime.Engine.Compiler
{
	internal class LambdaInvocationDetails
	{
		private readonly HashSet<StackValueExpression> _references = new HashSet<StackValueExpression>();

		public LambdaInvocationDetails()
		{
			RequiresCallingContext = false;
			RequiresOuterContext = false;
		}

		public Expression GetValueStack(ParameterExpression containerExpr, ParameterExpression stackExpr)
		{
			var indentedStackExpr = Expression.Variable(typeof(IValueStack));

			var setValue = new Func<string, ParameterExpression, Expression>((name, value) => ValueStack.Expressions.SetValue(indentedStackExpr, name, value));
			var expressions = new List<Expression>();

			expressions.Add(Expression.Assign(indentedStackExpr, ValueStack.Expressions.Indent(stackExpr)));
			if (RequiresCallingContext) expressions.Add(setValue("callingContext", containerExpr));
			if (RequiresOuterContext) expressions.Add(setValue("outerContext", containerExpr));
			// The same StackValueExpression instance added twice through AddReference is stored
			// and copied only once.
			foreach (var reference in _references) expressions.Add(setValue(reference.Name, reference.Local));
			expressions.Add(indentedStackExpr);
			// If only the indent assignment and the final variable were added, nothing was set on
			// the new stack, so the original stack is returned and no indent happens. For example,
			// RequiresOuterContext plus one reference gives four expressions and produces a block.
			return expressions.Count <= 2 ? stackExpr : Expression.Block(new[] { indentedStackExpr }, expressions);
		}

		public void AddReference(StackValueExpression reference) { _references.Add(reference); }

		public bool RequiresOuterContext { get; set; }

		public bool RequiresCallingContext { get; set; }
	}
}
