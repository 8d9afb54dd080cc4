/*
 * Compiles a GUID literal by registering the info's Guid value as a constant with the compile
 * context.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Literals
{
	internal class LiteralGuidFunction : Function {
		public static Guid FunctionId = LiteralGuidFunctionBuilder.FunctionId;

		public override Guid Id {
			get { return FunctionId; }
		}

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext) {
			LiteralGuidEvalInfo info = (LiteralGuidEvalInfo) targetInfo;
			
			// The value goes through RegisterConstant rather than Expression.Constant.
			return compileContext.RegisterConstant(info.GuidValue);
		}
	}
}
