/*
 * Builds a call to the Expressions.GetUnspecifiedDateTime helper. With no arguments it applies to
 * the compile context's Now expression, otherwise to the first argument, and any further arguments
 * are not read.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class GetUnspecifiedDateTimeFunction : DateFunctionBase
	{
		public static Guid FunctionId = GetUnspecifiedDateTimeFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

        protected override Expression EvaluateFromResolvedArguments(IInfo targetInfo, FunctionCompileContext compileContext, Expression[] args)
		{
			return Expressions.GetUnspecifiedDateTime(args.Length == 0 ? compileContext.NowExpr : args[0]);
		}
	}
}
