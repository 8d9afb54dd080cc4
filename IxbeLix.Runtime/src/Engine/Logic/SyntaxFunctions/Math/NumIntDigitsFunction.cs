/*
 * Compiles a num-int-digits call by handing its first argument to the shared builder on
 * MathFunctionBase.Expressions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class NumIntDigitsFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = NumIntDigitsFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// Extra arguments are ignored, and unlike PMT and the other finance functions this one
			// leaves CheckForMathExceptions unchanged.
			return MathFunctionBase.Expressions.NumIntDigits(args[0]);
		}
	}
}
