/*
 * Compiles the day-of-month function. With no arguments it uses the compile context's NowExpr, and
 * with one it uses that argument. The chosen expression is cast to DateTime and its Day property
 * is read.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
    internal sealed class DayFunction : PreResolvedArgumentsFunction
    {
        public static Guid FunctionId = IxbeLix.Repository.Infos.Builders.DayFunctionBuilder.FunctionId;

        public override Guid Id { get { return FunctionId; } }

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
        {
            Expression dateTime = null;
            if (args.Length == 0)
                dateTime = compileContext.NowExpr;
            else if (args.Length == 1)
                dateTime = args[0];
            // Day runs from 1 to 31, so 2024-03-15 gives 15. Unlike DayOfYearFunction, the int
            // result is returned without a further cast.
            return ExpressionFactory.Property<System.DateTime>(dateTime.EnsureCastToDateTime(), (dt) => dt.Day);
        }
    }
}
