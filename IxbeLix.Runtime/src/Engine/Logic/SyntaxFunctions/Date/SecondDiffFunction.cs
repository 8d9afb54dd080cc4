/*
 * Passes args[0] and args[1] in order to DateDiffCalculator.Expressions.SecondDiff. The difference
 * is computed there, and the call needs two resolved arguments since args[1] is indexed without a
 * length check.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class SecondDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = SecondDiffFunctionBuilder.FunctionId;

        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.SecondDiff(args[0], args[1]);
        }
    }
}
