/*
 * Compiles an any-are-false call by negating AndFunction's AND chain, so the result is true as
 * soon as one argument casts to false.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class AnyAreFalseFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = AnyAreFalseFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.AnyAreFalse(args);
		}

		public static class Expressions
		{
			/// <summary>
			/// Shared builder that other functions can call without going through the function
			/// instance.
			/// </summary>
			public static Expression AnyAreFalse(Expression[] args)
			{
				switch (args.Length)
				{
					// Zero arguments yield FalseExpression, because And reads args[0] and would
					// throw on an empty array.
					case 0:
						return FalseExpression;
					default:
						// For the inputs true and false, the AND chain is false, so the result is
						// true.
						return System.Linq.Expressions.Expression.Not(AndFunction.Expressions.And(args));
				}
			}
		}
	}
}
