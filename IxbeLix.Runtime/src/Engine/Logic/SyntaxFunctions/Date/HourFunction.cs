/*
 * Builds an expression reading DateTime.Hour from the single argument, or from the compile
 * context's Now expression when no argument is given.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class HourFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = HourFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			Expression dateTimeExpr = null;
            if (args.Length == 0)
            {
                dateTimeExpr = compileContext.NowExpr;
            }
            else if (args.Length == 1)
            {
                dateTimeExpr = args[0];
            }
            // The source is first cast to DateTime, and the int Hour is then run through
            // EnsureCastToInteger, so 14:35 yields 14 and any time before 01:00 yields 0.
            return ExpressionFactory.Property<DateTime>(dateTimeExpr.EnsureCastToDateTime(), dt => dt.Hour)
									.EnsureCastToInteger();
		}
	}
}
