/*
 * Passes args[0] and args[1], in that order, to DateDiffCalculator.Expressions.WeekdayDiff, which
 * decides which days are counted. At least two resolved arguments are needed because args[1] is
 * read directly.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class WeekdayDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = WeekdayDiffFunctionBuilder.FunctionId;
        public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            return DateDiffCalculator.Expressions.WeekdayDiff(args[0], args[1]);
        }

    }
}
