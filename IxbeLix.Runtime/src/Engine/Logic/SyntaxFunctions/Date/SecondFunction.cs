/*
 * Reads DateTime.Second from the single argument, or from the compile context's Now expression
 * when none is given.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class SecondFunction : PreResolvedArgumentsFunction
	{
		public static Guid FunctionId = SecondFunctionBuilder.FunctionId;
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
            // The source is cast to DateTime and the int Second run through EnsureCastToInteger,
            // so 14:35:09.250 yields 9, with the milliseconds dropped rather than rounded in.
            return ExpressionFactory.Property<DateTime>(dateTimeExpr.EnsureCastToDateTime(), dt => dt.Second)
									.EnsureCastToInteger();
		}
	}
}
