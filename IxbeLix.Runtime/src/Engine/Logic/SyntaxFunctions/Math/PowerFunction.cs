/*
 * Compiles a power call: both operands are cast to double, raised with Expression.Power and cast
 * back to decimal. The compile state is flagged to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PowerFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = PowerFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			// Expression.Power is defined for double operands, so the cast comes before the
			// operation. For example, 2 and 10 give 1024.
			var left = args[0].EnsureCastToDouble();
			Expression right = args[1].EnsureCastToDouble();
			Expression value = System.Linq.Expressions.Expression.Power(left, right);
			// The double result is converted back to decimal so that it matches the other math
			// functions.
			return value.EnsureCastToDecimal();
		}
	}
}
