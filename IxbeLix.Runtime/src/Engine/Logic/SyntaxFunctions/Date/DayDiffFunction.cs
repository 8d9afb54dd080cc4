/*
 * Compiles the day-difference function by handing its first two resolved argument expressions to
 * DateDiffCalculator.Expressions.DayDiff, and reports the id copied from DayDiffFunctionBuilder.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DayDiffFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DayDiffFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            // Only args[0] and args[1] are read, and they are passed on in their given order.
            return DateDiffCalculator.Expressions.DayDiff(args[0], args[1]);
        }
    }
}
