/*
 * Compiles a decimal literal by embedding the info's decimal value directly as an expression
 * constant.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals {
	internal class LiteralDecimalFunction : Function {
		public static Guid FunctionId = LiteralDecimalFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralDecimalEvalInfo info = (LiteralDecimalEvalInfo) targetInfo;
			
			// The constant is typed decimal, so callers get a decimal-typed expression.
			return Expression.Constant(info.DecimalValue);
		}
	}
}
