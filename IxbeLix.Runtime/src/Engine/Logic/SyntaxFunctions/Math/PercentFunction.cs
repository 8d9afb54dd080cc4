/*
 * Compiles a percent call that takes a given percentage of a value, with both operands cast to
 * decimal, and flags the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PercentFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = PercentFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			Expression left = args[0].EnsureCastToDecimal();
			Expression right = args[1].EnsureCastToDecimal();
			// The right operand is divided by 100 first and then multiplied by the left. For left
			// 200 and right 15 this gives 200 × 0.15 = 30.
			return System.Linq.Expressions.Expression.Multiply(left, System.Linq.Expressions.Expression.Divide(right, System.Linq.Expressions.Expression.Constant(100m)));
		}
	}
}
