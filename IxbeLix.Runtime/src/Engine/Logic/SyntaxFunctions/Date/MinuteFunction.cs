/*
 * Reads DateTime.Minute from the single argument, falling back to the compile context's Now
 * expression when the call supplies none.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class MinuteFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = MinuteFunctionBuilder.FunctionId;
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
            // The source is cast to DateTime and the int Minute passed through
            // EnsureCastToInteger, so 14:35:09 yields 35 and any time exactly on the hour yields
            // 0.
            return ExpressionFactory.Property<DateTime>(dateTimeExpr.EnsureCastToDateTime(), dt => dt.Minute)
									.EnsureCastToInteger();
		}
	}
}
