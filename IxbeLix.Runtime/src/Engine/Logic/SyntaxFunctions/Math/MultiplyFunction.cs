/*
 * Compiles multiplication of two arguments, with both cast to decimal.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class MultiplyFunction : MathFunctionBase
    {
        public static Guid FunctionId = MultiplyFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            compileContext.State.CheckForMathExceptions = true;

            // Here rhs holds the first argument and lhs holds the second; the product is the same
            // either way.
            var rhs = args[0].EnsureCastToDecimal();
            var lhs = args[1].EnsureCastToDecimal();

            // Decimal multiplication is overflow-checked, so a product beyond about ±7.9e28, such
            // as 1e20 * 1e10, throws OverflowException.
            return Expression.Multiply(rhs, lhs);
        }
    }
}
