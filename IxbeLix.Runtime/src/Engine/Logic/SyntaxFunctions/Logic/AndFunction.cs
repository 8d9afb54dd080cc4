/*
 * Compiles an AND call into a chain of short-circuit AndAlso nodes. The nested Expressions.And
 * builder is also reused by the all-are-true, none-are-false and any-are-false functions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class AndFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = AndFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// No zero-length guard here, so at least one argument is required.
			return Expressions.And(args);
		}

		public static class Expressions
		{
			/// <summary>
			/// Builds a left-nested chain: for a, b, c it yields (a AndAlso b) AndAlso c, so later
			/// arguments run only while all earlier ones are true.
			/// </summary>
			public static Expression And(Expression[] args)
			{
				var equalityExpression = args[0].EnsureCastToBool();
				for (int i = 1; i < args.Length; i++)
				{
					equalityExpression = System.Linq.Expressions.Expression.AndAlso(equalityExpression, args[i].EnsureCastToBool());
				}

				return equalityExpression;
			}
		}
	}
}
