/*
 * Compiles the member-by-index function into an expression that fetches one member of a
 * collection. BuildExpression turns the first argument into a collection, either directly from an
 * aggregate result or by reading a collection state element through GetCollectionWithoutDeps. It
 * then passes that collection, the Int32 index and the null-if-no-member flag to GetMember. The
 * nested Expressions class caches both MethodInfos and builds the calls, supplying scope, frame id
 * and value stack from the compile context.
 */
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Runtime.Engine.Dependencies;

namespace IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.Aggregate
{
	internal class GetCollectionMemberByIndexFunction : Function
	{
		#region Fields

		public static System.Guid FunctionId = GetMemberByIndexFunctionBuilder.FunctionId;

		#endregion
		#region Properties
		
		public override System.Guid Id
		{
			get { return FunctionId; }
		}

		#endregion
		#region Method
		
		protected override Expression BuildExpression(IInfo targetInfo, FunctionCompileContext compileContext)
		{
			var funcInfo = (IFunctionEvalInfo)targetInfo;
			IEvalInfo indexableSetArg = funcInfo.Arguments[0];
			Expression setExpr;
			// An aggregate result is already a collection value; any other argument is compiled as
			// an assignment target, so the state element itself is passed and read at run time.
			if (indexableSetArg is IAggregateFunctionEvalInfo)
				setExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, indexableSetArg, LogicInfoArgument.IndexableSet);
			else
				setExpr = Expressions.GetCollection(
					compileContext,
					ExpressionBuilder.BuildFunctionArgumentAssignmentTarget(compileContext, indexableSetArg, LogicInfoArgument.IndexableSet)
					);
			Expression indexExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, funcInfo.Arguments[1], LogicInfoArgument.Index).EnsureCastToInt32();
			Expression nullIfNoMemberExpr = ExpressionBuilder.BuildFunctionArgument(compileContext, funcInfo.Arguments[2]);
			return Expressions.GetCollectionMember(
				compileContext,
				Expression.Convert(setExpr, typeof(IEngineCollection<StateContainer>)),
				indexExpr,
				nullIfNoMemberExpr);
		}
		
		/// <summary>
		/// The collection is read through a scope from CreateNoDepsScope rather than the caller's
		/// scope; the dependency on the whole collection is taken later in GetMember.
		/// </summary>
		public static IEngineCollection<StateContainer> GetCollectionWithoutDeps(IStateElement collectionElement, DependencyScope scope, long frameId,IValueStack valueStack)
		{
			var collElement = (CollectionElement)collectionElement;
			var localScope = scope.CreateNoDepsScope();
			var coll = (StateCollection)collElement.GetValue(localScope, frameId, valueStack);
			return coll;
		}

		public static StateContainer GetMember(IEngineCollection<StateContainer> collection, int index, bool nullIfNoMember, DependencyScope scope, long frameId,IValueStack valueStack)
		{
			// Index 0 with the flag set returns null at once; with the flag clear it falls through
			// to GetMember(0). An index equal to Count does not grow the collection.
			if (index == 0 && nullIfNoMember)
				return null;
			// Example: Count 3, index 5. With the flag set the result is null; otherwise
			// EnsureMembersUpTo(5) runs in a no-deps scope before the lookup.
			if (index > collection.Count)
			{
				if (nullIfNoMember)
					return null;
				var localScope = scope.CreateNoDepsScope();
				collection.EnsureMembersUpTo(index, localScope, frameId,valueStack);
			}
			// We can't track the member, we track the whole collection. Else we
			// have a dependency on the first member, but only because of the name of the member, not the index.
			var coll = collection as StateCollection;
			// For a StateCollection the element value is read with the caller's scope only for its
			// effect on dependency tracking; the returned value is discarded.
			if (coll != null)
				collection.GetElement().GetValue(scope, frameId,valueStack);
			return collection.GetMember(index);
		}

		#endregion
		#region Nested Types

		private static class Expressions
		{
			#region Fields

			private static readonly MethodInfo _getGetCollectionWithoutDepsMethodInfo =
				new System.Func<IStateElement, DependencyScope, long, IValueStack, IEngineCollection<StateContainer>>(GetCollectionWithoutDeps).Method;

			private static readonly MethodInfo _getGetMemberMethodInfo = new System.Func<IEngineCollection<StateContainer>, int, bool, DependencyScope, long, IValueStack, StateContainer>(GetMember).Method;

			#endregion
			#region Methods

			public static Expression GetCollection(FunctionCompileContext compileContext, Expression collection)
			{
				return ExpressionFactory.Call(
					_getGetCollectionWithoutDepsMethodInfo,
					collection,
					compileContext.ScopeExpr,
					compileContext.FrameIdExpr,
					compileContext.ValueStackExpr
					);
			}

			public static Expression GetCollectionMember(FunctionCompileContext compileContext, Expression set, Expression index, Expression nullIfNoMemeber)
			{
				return ExpressionFactory.Call(
					_getGetMemberMethodInfo,
					set,
					index,
					nullIfNoMemeber,
					compileContext.ScopeExpr,
					compileContext.FrameIdExpr,
					compileContext.ValueStackExpr
					);
			}

			#endregion
		}

		#endregion
	}
}
