/*
 * Compiles an all-are-true call into the short-circuit AND chain built by AndFunction, with each
 * argument cast to bool.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Logic
{
	internal class AllAreTrueFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = AllAreTrueFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			switch (args.Length)
			{
				// Zero arguments must be caught here because And reads args[0] and would throw on
				// an empty array.
				case 0:
					return FalseExpression;
				default:
					return AndFunction.Expressions.And(args);
			}
		}
	}
}
