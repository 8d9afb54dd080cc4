/*
 * Builds DateDiffCalculator.Expressions.MonthDiff over the first and second resolved arguments,
 * kept in that order. How partial months count is decided by that helper, and fewer than two
 * arguments makes args[1] throw.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class MonthDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = MonthDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.MonthDiff(args[0], args[1]);
        }

    }
}
