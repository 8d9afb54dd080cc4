/*
 * Compiles the days-in-year function as a conditional on whether the year of the first argument,
 * or of NowExpr, is a leap year.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DaysInYearFunction : DateFunctionBase
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DaysInYearFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            // Both branches are long constants, which Expression.Condition needs to share one
            // type. A date in 2024 selects 366, and one in 2023 selects 365.
            return Expression.Condition(
                Expressions.IsLeapYear(Expressions.Year(args.Length == 0 ? compileContext.NowExpr : args[0].EnsureCastToDateTime())),
                Expressions.DaysInLeapYear,
                Expressions.DaysInYear);
        }
    }
}
