/*
 * Compiles banker's rounding of the first argument, to a number of decimals given by an optional
 * second argument, by passing MidpointRounding.ToEven to Expressions.Round.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class BankRoundFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = BankRoundFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext,
			Expression[] args)
		{
			// With a single argument the decimals come from Int32Caster.Zero. Under ToEven, a
			// midpoint such as 2.5 goes to 2 and 3.5 goes to 4.
			var decimals = (args.Length > 1 ? args[1] : Int32Caster.Zero);
			return Expressions.Round(args[0], decimals, MidpointRounding.ToEven);
		}
	}
}
