/*
 * Compiles a rate call by passing three arguments in order to the shared MathFunctionBase builder,
 * after flagging the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class RateFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = RateFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// The flag lives on the compile context's shared state and is set before building.
			compileContext.State.CheckForMathExceptions = true;
			return MathFunctionBase.Expressions.Rate(args[0], args[1], args[2]);
		}
	}
}
