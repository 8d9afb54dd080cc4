/*
 * Compiles the day-of-year function. It uses the compile context's NowExpr when there are no
 * arguments, otherwise the single argument, casts that to DateTime and reads DayOfYear.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DayOfYearFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DayOfYearFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            Expression dateTime = null;
            if (args.Length == 0)
                dateTime = compileContext.NowExpr;
            else if (args.Length == 1)
                dateTime = args[0];
            // DayOfYear runs from 1 to 366. For example, 2024-03-01 gives 61 because 2024 is a
            // leap year. The int result then goes through EnsureCastToInteger.
            return ExpressionFactory.Property<System.DateTime>(dateTime.EnsureCastToDateTime(), (dt) => dt.DayOfYear).EnsureCastToInteger();
        }
    }
}
