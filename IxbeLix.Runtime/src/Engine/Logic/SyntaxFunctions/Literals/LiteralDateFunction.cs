/*
 * Compiles a date literal by converting the info's DateTime into the runtime Date type and
 * registering it as a constant with the compile context.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals {
	internal class LiteralDateFunction : Function {
		public static Guid FunctionId = LiteralDateFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralDateEvalInfo info = (LiteralDateEvalInfo) targetInfo;

			// FromDateTime performs the conversion once at compile time, not on each evaluation.
			IxbeLix.Runtime.Date value = IxbeLix.Runtime.Date.FromDateTime(info.DateValue);
			
			return compileContext.RegisterConstant(value);
		}
	}
}
