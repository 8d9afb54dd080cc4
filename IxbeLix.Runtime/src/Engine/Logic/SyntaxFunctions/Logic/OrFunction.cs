/*
 * Compiles an OR call into a chain of short-circuit OrElse nodes. The nested Expressions.Or
 * builder is also reused by AnyAreTrueFunction.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class OrFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = OrFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// No zero-length guard here, so at least one argument is required.
			return Expressions.Or(args);
		}

		public static class Expressions
		{
			/// <summary>
			/// Builds a left-nested chain: for a, b, c it yields (a OrElse b) OrElse c, so
			/// evaluation stops at the first argument that casts to true.
			/// </summary>
			public static Expression Or(Expression[] args)
			{
				var equalityExpression = args[0].EnsureCastToBool();
				for (int i = 1; i < args.Length; i++)
				{
					equalityExpression = System.Linq.Expressions.Expression.OrElse(equalityExpression, args[i].EnsureCastToBool());
				}
				return equalityExpression;
			}
		}
	}
}
