/*
 * Compiles subtraction of the second argument from the first, with both cast to decimal.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class MinusFunction : MathFunctionBase
    {
        public static Guid FunctionId = MinusFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            // Decimal subtraction is always overflow-checked, so results beyond about ±7.9e28
            // throw OverflowException.
            compileContext.State.CheckForMathExceptions = true;

            var rhs = args[1].EnsureCastToDecimal();
            var lhs = args[0].EnsureCastToDecimal();

            // Operand order decides the sign: arguments (5, 3) give 5 - 3 = 2, and swapping them
            // gives -2.
            return Expression.Subtract(lhs, rhs);
        }
    }
}
