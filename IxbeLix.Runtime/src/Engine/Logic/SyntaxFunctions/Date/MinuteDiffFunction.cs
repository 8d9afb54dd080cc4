/*
 * Hands args[0] and args[1] to DateDiffCalculator.Expressions.MinuteDiff in their given order. The
 * arithmetic lives there, and this function requires at least two resolved arguments because
 * args[1] is indexed directly.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class MinuteDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = MinuteDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.MinuteDiff(args[0], args[1]);
        }

    }
}
