/*
 * Compiles exponentiation: the one argument is cast to double, passed to Math.Exp, and the result
 * is converted to decimal.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class ExpFunction : MathFunctionBase
    {
        public static readonly Guid FunctionId = ExpFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            // Large results overflow the decimal conversion: exp(100) ≈ 2.7e43 exceeds decimal's
            // ~7.9e28 maximum and throws OverflowException.
            compileContext.State.CheckForMathExceptions = true;
            return Expressions.Exp(args[0]);
        }
    }
}
