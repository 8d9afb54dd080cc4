/*
 * Builds DateDiffCalculator.Expressions.YearDiff over the first and second resolved arguments in
 * their given order. The counting rule lives in that helper, and fewer than two arguments makes
 * args[1] throw.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class YearDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = YearDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.YearDiff(args[0], args[1]);
        }

    }
}
