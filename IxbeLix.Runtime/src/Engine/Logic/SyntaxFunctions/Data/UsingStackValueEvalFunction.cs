/*
 * Compiles a using-stack-value step. The initializer is evaluated once and stored in a
 * compile-context local under the context key. The actions that follow are compiled after that
 * declaration, so they run with the value already in place.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal class UsingStackValueEvalFunction : Function
	{
		public static Guid FunctionId = FunctionIds.UsingStackValueEvalFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var usingEvalInfo = (IUsingStackValueEvalInfo) targetInfo;

			var contextExpression =
					ExpressionBuilder.BuildFunctionArgument(compileContext, usingEvalInfo.ContextStackValue, LogicInfoArgument.StackValueInitializerEval);

			var declareAndAssignStackValue =
					compileContext.DeclareAndAssignLocal(usingEvalInfo.ContextStackKey, contextExpression);

			Func<IEvalInfo, FunctionCompileContext, Expression> makeUpdateAction = (info, cc) => ExpressionBuilder.BuildFunctionArgument(cc, info, LogicInfoArgument.CollectionUpdateAction);
			Expression updateActionBlockExpr = Expression.Empty();
			// Expression.Block rejects an empty sequence, so with no actions the result holds only
			// Expression.Empty after the assignment.
			if (usingEvalInfo.Actions.Count > 0)
			{
				updateActionBlockExpr =
					Expression.Block(
						usingEvalInfo.Actions.Select(info => makeUpdateAction(info, compileContext)));
			}

			var resultBlock = Expression.Block(declareAndAssignStackValue, updateActionBlockExpr);

			return resultBlock;
		}
	}
}
