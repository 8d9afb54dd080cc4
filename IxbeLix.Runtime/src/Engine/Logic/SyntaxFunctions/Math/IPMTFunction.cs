/*
 * Compiles the interest portion of one payment. CalcIPMT throws for zero total payments or for a
 * payment number outside 1..total; otherwise it returns the rate times the balance before that
 * payment.
 */
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Math
{
    internal sealed class IPMTFunction : MathFunctionBase
    {
        public override System.Guid Id => IPMTFunctionBuilder.FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
        {
            compileContext.State.CheckForMathExceptions = true;
            // Rate 0.1, payment 1 of 2 and present value 100 give a prior balance of -100, so the
            // result is -10.
            return Expressions.IPMT(args[0], args[1], args[2], args[3]);
        }
    }
}
