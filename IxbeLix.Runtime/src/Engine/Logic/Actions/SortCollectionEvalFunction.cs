/*
 * Compiles a sort eval into a LINQ OrderBy/ThenBy chain over IEnumerable<StateContainer>. Each
 * sort value becomes a key-selector lambda evaluated in a new context scoped to one member
 * container. The first key uses OrderBy or OrderByDescending, and every later key extends the
 * chain with ThenBy or ThenByDescending in SortValues order. The chain is wrapped in a lambda over
 * the enumerable parameter and handed, together with the target collection built without
 * dependency tracking, to StateCollection.Expressions.Sort.
 */
namespace IxbeLix.Runtime.Engine.Logic.Actions
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using Repository;
	using Repository.Infos;
	using Compiler;
	using State;

	internal class SortCollectionEvalFunction : Function
	{
		public static Guid FunctionId = FunctionIds.SortCollectionEvalFunction;
		public override Guid Id { get { return FunctionId; } }

		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var evalInfo = (ISortCollectionEvalInfo) targetInfo;

			var targetCollectionEvalExpr = ExpressionBuilder.BuildFunctionArgumentWithNoDependencyTracking(compileContext, evalInfo.TargetCollectionEval, LogicInfoArgument.TargetCollection);

			var stateContainerEnumerableParameterExpr = Expression.Parameter(typeof(IEnumerable<StateContainer>));

			// The query stays null until the first sort key is seen. With an empty SortValues it
			// is still null at the end, and Expression.Lambda then throws ArgumentNullException.
			Expression orderedEnumerableQuery = null;

			foreach (var memberSortExpressionInfo in evalInfo.SortValues)
			{
				var containerParameterExpr = Expression.Parameter(typeof(StateContainer));

				// Each key is evaluated with its member container as the context. The block first
				// records the sort direction as instrumentation, then yields the sort value, whose
				// type becomes the lambda's ReturnType and hence the TKey of the sort call.
				var lambdaExpr =
					Expression.Lambda(
							compileContext.MakeScopeWithNewContext(
								containerParameterExpr,
								compileContext.FrameIdExpr,
								cc => Expression.Block(
									ExpressionBuilder.InstrumentFunctionArgument(
										cc,
										memberSortExpressionInfo,
										LogicInfoArgument.CollectionMemberSortDirection,
										Expression.Constant(memberSortExpressionInfo.SortDirection.ToString())),
									ExpressionBuilder.BuildFunctionArgument(
										cc,
										memberSortExpressionInfo.SortValueEval,
										LogicInfoArgument.CollectionMemberSortValue))),
							containerParameterExpr)
					;

				// For example, keys [Name ascending, Age descending] build OrderBy(items, Name)
				// and then ThenByDescending(that, Age). Ties on Name are therefore broken by Age.
				if (orderedEnumerableQuery == null)
				{
					var collection = stateContainerEnumerableParameterExpr;
					orderedEnumerableQuery =
						memberSortExpressionInfo.SortDirection == CollectionSortDirection.Ascending ?
						Expressions.OrderBy(collection, lambdaExpr) : Expressions.OrderByDescending(collection, lambdaExpr);
				}
				else
				{
					var collection = orderedEnumerableQuery;
					orderedEnumerableQuery =
						memberSortExpressionInfo.SortDirection == CollectionSortDirection.Ascending ?
						Expressions.ThenBy(collection, lambdaExpr) : Expressions.ThenByDescending(collection, lambdaExpr);
				}
			}

			return StateCollection.Expressions.Sort(
				compileContext,
				targetCollectionEvalExpr,
				// Need to lambdafy this so that compileContext is applied.
				Expression.Lambda(orderedEnumerableQuery, stateContainerEnumerableParameterExpr));
		}

		private static class Expressions
		{
			private static readonly MethodInfo _enumerableOrderByAscendingMethodInfo;
			private static readonly MethodInfo _enumerableOrderByDescendingMethodInfo;
			private static readonly MethodInfo _enumerableThenByAscendingMethodInfo;
			private static readonly MethodInfo _enumerableThenByDescendingMethodInfo;

			static Expressions()
			{
				// For simplicity, do this deceit by picking an arbitrary actual type (int).
				// In each case we are then going to convert to a different actual type and invoke reflection.
				Func<IEnumerable<int>, Func<int, int>, IOrderedEnumerable<int>> orderByAscendingDelegate = Enumerable.OrderBy;
				// The delegate signatures select the two-argument overloads without an IComparer,
				// so sorting uses the default comparer for each key type.
				_enumerableOrderByAscendingMethodInfo = orderByAscendingDelegate.Method.GetGenericMethodDefinition();

				Func<IEnumerable<int>, Func<int, int>, IOrderedEnumerable<int>> orderByDescendingDelegate = Enumerable.OrderByDescending;
				_enumerableOrderByDescendingMethodInfo = orderByDescendingDelegate.Method.GetGenericMethodDefinition();

				Func<IOrderedEnumerable<int>, Func<int, int>, IOrderedEnumerable<int>> thenByDelegate = Enumerable.ThenBy;
				_enumerableThenByAscendingMethodInfo = thenByDelegate.Method.GetGenericMethodDefinition();

				Func<IOrderedEnumerable<int>, Func<int, int>, IOrderedEnumerable<int>> thenByDescendingDelegate = Enumerable.ThenByDescending;
				_enumerableThenByDescendingMethodInfo = thenByDescendingDelegate.Method.GetGenericMethodDefinition();
			}

			/// <summary>
			/// TSource is fixed to StateContainer and TKey comes from the lambda's return type. For
			/// example, a string key closes the method as OrderBy&lt;StateContainer, string&gt;.
			/// </summary>
			public static Expression OrderBy(Expression collection, LambdaExpression memberLambda)
			{
				return ExpressionFactory.Call(
					_enumerableOrderByAscendingMethodInfo.MakeGenericMethod(typeof(StateContainer), memberLambda.ReturnType),
					collection,
					memberLambda);
			}

			public static Expression OrderByDescending(Expression collection, LambdaExpression memberLambda)
			{
				return ExpressionFactory.Call(
					_enumerableOrderByDescendingMethodInfo.MakeGenericMethod(typeof(StateContainer), memberLambda.ReturnType),
					collection,
					memberLambda);
			}

			/// <summary>
			/// ThenBy needs an IOrderedEnumerable as its source, which is why BuildExpression uses
			/// it only on a chain that already starts with OrderBy or OrderByDescending.
			/// </summary>
			public static Expression ThenBy(Expression collection, LambdaExpression memberLambda)
			{
				return ExpressionFactory.Call(
					_enumerableThenByAscendingMethodInfo.MakeGenericMethod(typeof(StateContainer), memberLambda.ReturnType),
					collection,
					memberLambda);
			}

			public static Expression ThenByDescending(Expression collection, LambdaExpression memberLambda)
			{
				return ExpressionFactory.Call(
					_enumerableThenByDescendingMethodInfo.MakeGenericMethod(typeof(StateContainer), memberLambda.ReturnType),
					collection,
					memberLambda);
			}
		}
	}
}
