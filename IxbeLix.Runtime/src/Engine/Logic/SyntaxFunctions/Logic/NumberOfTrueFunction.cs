/*
 * Compiles a count-of-true call into a block that tallies at run time how many arguments cast to
 * true, returning the total as a long.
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
	internal class NumberOfTrueFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = NumberOfTrueFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// A block-local long acts as the counter, scoped to the block through its variable
			// list.
			ParameterExpression result = Expression.Parameter(typeof (long));

			var exprList = new List<Expression> { Expression.Assign(result, Int64Caster.Zero) };

			// Every argument is evaluated, with no short-circuit. For true, true, false the
			// counter ends at 2, and zero arguments give 0.
			for (int i = 0; i < args.Length; i++)
				exprList.Add(
					Expression.IfThen(args[i].EnsureCastToBool(), Expression.PreIncrementAssign(result)));

			// Placed last so that the block evaluates to the count.
			exprList.Add(result);

			return Expression.Block(new[] { result }, exprList);
		}
	}
}
