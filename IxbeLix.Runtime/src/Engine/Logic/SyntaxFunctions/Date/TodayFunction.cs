/*
 * Ignores its arguments and passes the compile context's Now expression to
 * Expressions.DateSpecifyKind, asking for DateTimeKind.Unspecified instead of whatever kind Now
 * carries.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class TodayFunction : DateFunctionBase
	{
		public static Guid FunctionId = TodayFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo info, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.DateSpecifyKind(compileContext.NowExpr, DateTimeKind.Unspecified);
		}
	}
}
