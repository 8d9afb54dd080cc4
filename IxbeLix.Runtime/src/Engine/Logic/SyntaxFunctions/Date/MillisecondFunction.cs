/*
 * Reads DateTime.Millisecond from the single argument, or from the compile context's Now
 * expression when the call has no arguments.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class MillisecondFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = MillisecondFunctionBuilder.FunctionId;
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
			// After the cast to DateTime, the int property goes through EnsureCastToInteger, so
			// 14:35:09.250 gives 250 and a value with no fractional second gives 0.
			return ExpressionFactory.Property<DateTime>(dateTimeExpr.EnsureCastToDateTime(), dt => dt.Millisecond)
									.EnsureCastToInteger();
		}
	}
}
