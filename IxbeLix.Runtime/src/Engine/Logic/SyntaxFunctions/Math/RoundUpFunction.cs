/*
 * Compiles a round-up call through the shared builder, and flags the compile state to check for
 * math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class RoundUpFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = RoundUpFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			// The digit count is optional. With one argument, Int32Caster.Zero is passed, so
			// rounding is to a whole number.
			Expression roundedDigits = (args.Length > 1) ? args[1] : Int32Caster.Zero;
			return MathFunctionBase.Expressions.RoundUp(args[0], roundedDigits);
		}
	}
}
