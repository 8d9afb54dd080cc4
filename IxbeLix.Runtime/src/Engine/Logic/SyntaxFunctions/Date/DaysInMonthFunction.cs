/*
 * Compiles the days-in-month function by passing the first argument, or NowExpr when there is
 * none, to Expressions.DaysInMonth. That builder evaluates the value once and reads both its year
 * and its month.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DaysInMonthFunction : DateFunctionBase
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DaysInMonthFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            // A date in February 2023 gives 28, and one in February 2024 gives 29.
            return Expressions.DaysInMonth(args.Length == 0 ? compileContext.NowExpr : args[0]);
        }
    }
}
