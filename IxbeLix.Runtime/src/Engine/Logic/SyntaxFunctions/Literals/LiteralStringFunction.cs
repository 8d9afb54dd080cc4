/*
 * Compiles a string literal into a string constant.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals
{
	internal class LiteralStringFunction : Function {
		public static Guid FunctionId = LiteralStringFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralStringEvalInfo info = (LiteralStringEvalInfo) targetInfo;

			// A null value becomes the empty string, so the literal never yields null.
			return Expression.Constant(info.StringValue ?? string.Empty);
		}
	}
}
