using IxbeLix.Repository;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	/// <summary>
	/// Represents an aggregate function returning a value.
	/// </summary>
	/// <typeparam name="TResult">The type of the result value.</typeparam>
	/// <param name="container">The state container that this aggregate is aggregating over.</param>
	/// <param name="collection">The collection in <paramref name="container"/> to aggregate over.</param>
	internal delegate TResult EvaluateAggregateFunctionResultDelegate<out TResult>(
		StateContainer container, IEngineCollection<StateContainer> collection,
		DependencyScope scope, long frameId, IValueStack valueStack);

	/// <summary>
	/// Represents a filtered aggregate function returning a value.
	/// </summary>
	/// <typeparam name="TFilter">The type of the values passed to <paramref name="filter"/>.</typeparam>
	/// <typeparam name="TResult">The type of the result value.</typeparam>
	/// <param name="container">The state container that this aggregate is aggregating over.</param>
	/// <param name="collection">The collection in <paramref name="container"/> to aggregate over.</param>
	internal delegate TResult EvaluateAggregateFunctionFilteredResultDelegate<TFilter, out TResult>(
		StateContainer container, IEngineCollection<StateContainer> collection,
		DependencyScope scope, long frameId, IValueStack valueStack,
		EvalCollectionMemberResult<TFilter> filter
	);

	/// <summary>
	/// Represents a filtered and sorted aggregate function returning a value.
	/// </summary>
	/// <typeparam name="TSort">The type of the values passed to <paramref name="sort"/></typeparam>
	/// <typeparam name="TFilter">The type of the values passed to <paramref name="filter"/>.</typeparam>
	/// <typeparam name="TResult">The type of the result value.</typeparam>
	/// <param name="container">The state container that this aggregate is aggregating over.</param>
	/// <param name="collection">The collection in <paramref name="container"/> to aggregate over.</param>
	internal delegate TResult EvaluateAggregateFunctionFilteredSortedResultDelegate<TSort, TFilter, out TResult>(
		StateContainer container, IEngineCollection<StateContainer> collection,
		DependencyScope scope, long frameId, IValueStack valueStack,
		EvalCollectionMemberResult<TSort> sort,
		EvalCollectionMemberResult<TFilter> filter
	);
}
