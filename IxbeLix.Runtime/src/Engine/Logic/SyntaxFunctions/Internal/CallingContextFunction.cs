/*
 * Compiles the calling-context function by building its single argument through ExpressionBuilder
 * with the calling context, instead of the current one.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
	internal class CallingContextFunction : Function
	{
		/// <summary>
		/// The id is shared with CurrentContextFunctionBuilder, so this function handles the infos
		/// that builder produces.
		/// </summary>
		public static Guid FunctionId = CurrentContextFunctionBuilder.FunctionId;

		public override Guid Id
		{
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			FunctionEvalInfo info = (FunctionEvalInfo) targetInfo;

			// Only the first argument is read; any further arguments are ignored.
			return ExpressionBuilder.BuildFunctionArgumentWithCallingContext(compileContext, info.Arguments[0]);
		}
	}
}
