/*
 * Compiles a match test that is true when the first argument equals any later argument, using
 * EqualToExpression for each comparison.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;


namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison
{
	internal sealed class IsMatchFunction: PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IsMatchFunctionBuilder.FunctionId;
		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			var funcInfo = (IFunctionEvalInfo)info;
			// With no values to compare against, the result is constant false.
			if (args.Length == 1) return Function.FalseExpression;

			// temporary variable so we don't compile the expression more than once
			var arg0 = Expression.Variable(args[0].Type);
			var assignment = Expression.Assign(arg0, args[0]);
			var result = Expression.Variable(typeof(bool));
			// result only seeds the OR chain with false.
			var init = Expression.Assign(result, Function.FalseExpression);
			Expression expr = result;

			foreach(var compareTo in args.Skip(1))
			{
				// Builds false || args[1]==arg0 || args[2]==arg0 ...; OrElse short-circuits, so
				// comparisons stop at the first match.
				expr = Expression.OrElse(expr, new EqualToExpression(compareTo, arg0));
			}

			return Expression.Block(new[] {arg0, result}, assignment, init, expr);
		}
	}
}
