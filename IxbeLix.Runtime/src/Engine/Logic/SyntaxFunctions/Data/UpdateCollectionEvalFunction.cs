/*
 * Compiles a collection update into one block. The target collection is evaluated without
 * dependency tracking and stored in a local under the info's stack key. The collection is then
 * logically cleared if the info asks for it, and each update action runs in order against that
 * local.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.State;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Data
{
	internal class UpdateCollectionEvalFunction : Function
	{
		public static Guid FunctionId = FunctionIds.UpdateCollectionEvalFunction;
		public override Guid Id => FunctionId;

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var updateEvalInfo = (IUpdateCollectionEvalInfo) targetInfo;

			var collectionExpression =
					ExpressionBuilder.BuildFunctionArgumentWithNoDependencyTracking(compileContext, updateEvalInfo.TargetCollectionEval, LogicInfoArgument.CollectionAccessEval);

			var declareAndAssignTargetCollection =
					compileContext.DeclareAndAssignLocal(updateEvalInfo.TargetCollectionStackKey, collectionExpression);

			var collectionStackValue = compileContext.Lookup(updateEvalInfo.TargetCollectionStackKey);

			// This empty placeholder keeps the block's shape the same whether or not clearing is
			// requested.
			Expression clearTargetCollectionExpr = Expression.Empty();

			if (updateEvalInfo.ClearTargetCollection)
			{
				clearTargetCollectionExpr =
                    StateCollection.Expressions.LogicalClear(compileContext, collectionStackValue);
			}

			var updateActions =
					updateEvalInfo.Actions.Select(info =>
						ExpressionBuilder.BuildFunctionArgument(
							compileContext,
							info,
							LogicInfoArgument.CollectionUpdateAction
						));

			// Expression.Block needs at least one expression, so this relies on Actions holding at
			// least one entry. The lazy Select is enumerated here, after the target local has been
			// declared.
			var updateActionsBlock =
					Expression.Block(updateActions);

			var block = Expression.Block(declareAndAssignTargetCollection, clearTargetCollectionExpr,
				updateActionsBlock);

			return block;
		}
	}
}
