/*
 * Compiles an if call into a single conditional expression. The first argument is cast to bool as
 * the test, the second is the then-value and an optional third is the else-value.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class IfFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = IfFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			Expression expression;
			if (args.Length > 2)
			{
				// Expression.Condition requires both branches to have the same type, so when the
				// types already match the branches are used unchanged.
				if (args[1].Type == args[2].Type)
				{
					expression = System.Linq.Expressions.Expression.Condition(args[0].EnsureCastToBool(), args[1], args[2]);
				}
				else
				{
					// When the types differ, both branches are wrapped with EnsureObjectResult so
					// that they share one type.
					expression = System.Linq.Expressions.Expression.Condition(args[0].EnsureCastToBool(),
						args[1].EnsureObjectResult(), args[2].EnsureObjectResult());
				}
			}
			else
			{
				// With only two arguments, the else branch is a DefaultValueExpression of the
				// then-value's type. Fewer than two arguments would throw on args[1].
				expression = System.Linq.Expressions.Expression.Condition(args[0].EnsureCastToBool(), args[1], new DefaultValueExpression(args[1].Type));
			}
			return expression;
		}
	}
}
