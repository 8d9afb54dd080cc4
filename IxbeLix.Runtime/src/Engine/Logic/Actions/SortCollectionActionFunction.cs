/*
 * Compiles a sort-collection action by building its nested sort as a function argument and then
 * yielding TrueExpression.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	using System;
	using System.Linq.Expressions;

	using Repository;
	using Repository.Infos;

	using Compiler;

	internal class SortCollectionActionFunction : Function
	{
		public static Guid FunctionId = FunctionIds.SortCollectionActionFunction;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var actionInfo = (ISortCollectionActionInfo) targetInfo;

			// The sort's own result is evaluated and discarded, so the action always produces
			// true.
			return Expression.Block(
				ExpressionBuilder.BuildFunctionArgument(compileContext, actionInfo.Action, LogicInfoArgument.SortTargetCollection),
				TrueExpression);
		}
	}
}
