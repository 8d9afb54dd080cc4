/*
 * Compiles a count-of-false call into a block that tallies at run time how many arguments cast to
 * false, returning the total as a long.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using Expression = System.Linq.Expressions.Expression;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class NumberOfFalseFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = NumberOfFalseFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// A block-local long acts as the counter, and it is declared in the block's variable
			// list at the end.
			ParameterExpression result = Expression.Parameter(typeof (long));

			// The counter must be reset to zero first, because it is a fresh local with no value
			// of its own.
			var exprList = new List<Expression> { Expression.Assign(result, Int64Caster.Zero) };

			// Each argument is tested once in order. For false, true, false the counter is
			// incremented twice and ends at 2.
			for (int i = 0; i < args.Length; i++)
				exprList.Add(
					Expression.IfThen(Expression.Not(args[i].EnsureCastToBool()), Expression.PreIncrementAssign(result)));

			// The last expression in a block is its value, so the counter becomes the result.
			exprList.Add(result);

			return Expression.Block(new[] { result }, exprList);
		}
	}
}
