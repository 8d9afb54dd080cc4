/*
 * Compiles a boolean literal by embedding the info's value directly as an expression constant.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals {
	internal class LiteralBooleanFunction : Function {
		public static Guid FunctionId = LiteralBooleanFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralBooleanEvalInfo info = (LiteralBooleanEvalInfo) targetInfo;
			
			// The constant is typed bool, so callers get a bool-typed expression.
			return Expression.Constant(info.BooleanValue);
		}
	}
}
