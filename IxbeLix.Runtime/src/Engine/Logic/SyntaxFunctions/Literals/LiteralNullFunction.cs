/*
 * Compiles the null literal into a null constant of type object, without reading the info.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals {
	internal class LiteralNullFunction : Function {
		public static Guid FunctionId = LiteralNullFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			// The null constant is given the explicit type object.
			return Expression.Constant(null, typeof (object));
		}
	}
}
