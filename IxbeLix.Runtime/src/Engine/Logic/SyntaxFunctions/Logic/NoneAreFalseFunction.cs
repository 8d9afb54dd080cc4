/*
 * Compiles a none-are-false call into AndFunction's short-circuit AND chain, so the result is true
 * only when every argument casts to true.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class NoneAreFalseFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = NoneAreFalseFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			switch (args.Length)
			{
				// Zero arguments must be handled here because And reads args[0] and would throw on
				// an empty array.
				case 0:
					return FalseExpression;
				default:
					return AndFunction.Expressions.And(args);
			}
		}
	}
}
