/*
 * Passes the first and second resolved arguments, in that order, to
 * DateDiffCalculator.Expressions.MillisecondDiff, which does the arithmetic; fewer than two
 * arguments makes indexing args[1] throw.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class MillisecondDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = MillisecondDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.MillisecondDiff(args[0], args[1]);
        }

    }
}
