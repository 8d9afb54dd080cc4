/*
 * Builds a call to Expressions.GetUtcDateTime on the first argument, or on the compile context's
 * Now expression when the call has no arguments; later arguments are ignored.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class GetUtcDateTimeFunction : DateFunctionBase
	{
		public static Guid FunctionId = GetUtcDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.GetUtcDateTime(args.Length == 0 ? compileContext.NowExpr : args[0]);
		}
	}
}
