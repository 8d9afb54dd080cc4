/*
 * Compiles a round call through the shared builder with an optional digit count and midpoint
 * rounding away from zero.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class RoundFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = RoundFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			// When no digit count is given, Int32Caster.Zero is used.
			Expression roundedDigits = (args.Length > 1) ? args[1] : Int32Caster.Zero;
			// With AwayFromZero, a midpoint such as 2.5 at zero digits goes to 3 and -2.5 goes to
			// -3, rather than to the even neighbour.
			return MathFunctionBase.Expressions.Round(args[0], roundedDigits, MidpointRounding.AwayFromZero);
		}
	}
}
