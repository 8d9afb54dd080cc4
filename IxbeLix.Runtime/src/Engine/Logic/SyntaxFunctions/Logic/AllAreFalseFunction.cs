/*
 * Compiles an all-are-false call into an expression tree that negates the OR chain from
 * AnyAreTrueFunction, so the result is true only when every argument casts to false.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class AllAreFalseFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = AllAreFalseFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			switch (args.Length)
			{
				// Zero arguments yield FalseExpression directly instead of negating anything.
				case 0:
					return FalseExpression;
				default:
					return System.Linq.Expressions.Expression.Not(AnyAreTrueFunction.Expressions.AnyAreTrue(args));
			}
		}
	}
}
