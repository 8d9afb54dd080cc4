/*
 * Compiles a user-function call from the first three arguments of the eval info. Arguments 0 and 2
 * are only instrumented, each with its own ExpressionSyntax as a constant, and in that order.
 * Argument 1 is built last, so its value becomes the block's result.
 */
using System;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Internal
{
    internal sealed class UserFunctionFunction : Function
	{
		public override Guid Id
		{
			get { return UserFunctionFunctionBuilder.FunctionId; }
		}

		protected override Expression BuildExpression(IInfo info, FunctionCompileContext compileContext)
		{
			var eval = (IFunctionEvalInfo) info;
			var nameArg = eval.Arguments[0];
			var objectArg = eval.Arguments[1];
			var argNamesStrArg = eval.Arguments[2];
			
			
			return Expression.Block(
				ExpressionBuilder.InstrumentFunctionArgument(compileContext, nameArg, 0, Expression.Constant(nameArg.ExpressionSyntax)),
				ExpressionBuilder.InstrumentFunctionArgument(compileContext, argNamesStrArg, 2, Expression.Constant(argNamesStrArg.ExpressionSyntax)),
				ExpressionBuilder.BuildFunctionArgument(compileContext, objectArg, 1)
				);
		}
    }
}
