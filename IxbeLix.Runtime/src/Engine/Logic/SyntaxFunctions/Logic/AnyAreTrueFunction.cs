/*
 * Compiles an any-are-true call into OrFunction's short-circuit OR chain. Its nested builder is
 * also negated by AllAreFalseFunction and NoneAreTrueFunction.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class AnyAreTrueFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = AnyAreTrueFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.AnyAreTrue(args);
		}

		public static class Expressions
		{
			/// <summary>
			/// Returns true when at least one argument casts to true, and later arguments are
			/// skipped once one is true.
			/// </summary>
			public static Expression AnyAreTrue(Expression[] args)
			{
				switch (args.Length)
				{
					// Zero arguments yield FalseExpression, because Or reads args[0] and would
					// throw on an empty array.
					case 0:
						return FalseExpression;
					default:
						return OrFunction.Expressions.Or(args);
				}
			}
		}
	}
}
