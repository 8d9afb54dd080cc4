/*
 * Compiles a date-time literal by registering the info's DateTime value as a constant with the
 * compile context.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals {
	internal class LiteralDateTimeFunction : Function {
		public static Guid FunctionId = LiteralDateTimeFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralDateTimeEvalInfo info = (LiteralDateTimeEvalInfo) targetInfo;
			
			// Unlike the boolean literal, the value goes through RegisterConstant rather than
			// Expression.Constant.
			return compileContext.RegisterConstant(info.DateTimeValue);
		}
	}
}
