/*
 * Compiles a plus call that adds two arguments after casting each with EnsureCastToDecimal, and
 * flags the compile state to check for math exceptions.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class PlusFunction : MathFunctionBase
	{
		public static Guid FunctionId = PlusFunctionBuilder.FunctionId;

		public override Guid Id => FunctionId;

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			compileContext.State.CheckForMathExceptions = true;
			Expression left = args[0].EnsureCastToDecimal();
			var right = args[1].EnsureCastToDecimal();
			// Only the first two arguments are used, and any further ones are ignored.
			return System.Linq.Expressions.Expression.Add(left, right);
		}
	}
}
