/*
 * Compiles future value: rate, periods, payment and present value are cast to double and passed to
 * CalcFutureValue, whose double result is returned as is.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class FVFunction : MathFunctionBase
    {
        public static readonly Guid FunctionId = FVFunctionBuilder.FunctionId;

        public override Guid Id
        {
            get { return FunctionId; }
        }

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            compileContext.State.CheckForMathExceptions = true;
            // The sign is inverted: rate 0.1, 2 periods, payment 0 and present value 100 give -100
            // * 1.1^2 = -121.
            return Expressions.FV(args[0], args[1], args[2], args[3]);
        }
    }
}
