/*
 * Compiles the day-of-week function by reading DayOfWeek from the first argument, or from NowExpr
 * when there is none, and converting the enum to Int64.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DayOfWeekFunction : DateFunctionBase
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DayOfWeekFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            // DayOfWeek numbers Sunday as 0 through Saturday as 6, so a Wednesday yields 3.
            return Expression.Convert(Expressions.DayOfWeek(args.Length == 0 ? compileContext.NowExpr : args[0]), typeof(Int64));
        }
    }
}
