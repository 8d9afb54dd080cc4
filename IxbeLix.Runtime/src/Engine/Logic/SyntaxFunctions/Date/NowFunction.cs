/*
 * Returns the compile context's Now expression unchanged and reads no arguments; the date-part
 * functions here reuse that same expression when called without an argument.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Date
{
	internal sealed class NowFunction : Function
	{
		public static Guid FunctionId = NowFunctionBuilder.FunctionId;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			return compileContext.NowExpr;
		}
	}
}
