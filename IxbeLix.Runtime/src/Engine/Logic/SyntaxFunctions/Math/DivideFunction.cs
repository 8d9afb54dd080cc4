/*
 * Compiles decimal division that yields zero whenever the numerator is zero. Both operands are
 * cast to decimal, and the numerator is evaluated once into a block-scoped temporary before the
 * zero test.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Comparison;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
	internal sealed class DivideFunction : MathFunctionBase
	{
		public static readonly Guid FunctionId = DivideFunctionBuilder.FunctionId;

		private static readonly Expression _literalZero = Expression.Constant(0m, typeof(decimal));

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext,
			Expression[] args)
		{
			// Sets CheckForMathExceptions on the shared compile state before the tree is built.
			// Decimal division by a zero denominator throws DivideByZeroException.
			compileContext.State.CheckForMathExceptions = true;
			var numerator = args[0].EnsureCastToDecimal();
			var denominator = args[1].EnsureCastToDecimal();
			var numeratorTempVariable = Expression.Variable(numerator.Type);
			var numeratorAssignmentExpr = Expression.Assign(numeratorTempVariable, numerator);
			// A Condition node evaluates only the branch it picks, so with a zero numerator the
			// denominator is never evaluated: 0/0 gives 0 and 6/3 gives 2.
			var checkZeroAndDivide =
				Expression.Condition(new EqualToExpression(numeratorTempVariable, _literalZero),
					_literalZero, Expression.Divide(numeratorTempVariable, denominator));
			return Expression.Block(new[] { numeratorTempVariable }, numeratorAssignmentExpr, checkZeroAndDivide);
		}
	}
}
