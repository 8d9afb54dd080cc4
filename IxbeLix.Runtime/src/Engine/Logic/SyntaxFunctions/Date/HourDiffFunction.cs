/*
 * Delegates to DateDiffCalculator.Expressions.HourDiff with the first and second resolved
 * arguments in that order, so the call needs at least two arguments or indexing args[1] throws.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class HourDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = HourDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.HourDiff(args[0], args[1]);
        }

    }
}
