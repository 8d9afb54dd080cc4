using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Elements;

namespace IxbeLix.Runtime.Engine.State
{
	/// <summary>
	/// Refreshes bound state for single elements, element arrays or every connected container, and
	/// records the elapsed time against the frame even when a refresh throws.
	/// </summary>
	internal static class StateRefresh
	{
        public static void Refresh(IStateElement element, bool recursive, DependencyScope scope, long frameId, IValueStack stack)
        {
	        // Wraps the element in a one-item array so single and batch refreshes share one path,
	        // one timing record and one recursion guard.
	        Refresh(new [] {element}, recursive, scope, frameId, stack);
        }

        public static void Refresh(IStateElement[] elements, bool recursive, DependencyScope scope, long frameId, IValueStack stack)
        {
	        var startTime = scope.Engine.Timer.UtcNow;
	        try
	        {
		        var eventRefreshingValueHashCounter = 0;
		        // The counter and guard are shared by every element in the batch, so a container
		        // reached from two elements is handled against the same guard set.
		        var recursionGuard = new System.Collections.Generic.HashSet<StateContainer>();

				foreach (var element in elements)
		        {
			        // note: we attempt RefreshBoundValue once to get the initial value state if available or do nothing at this level
			        // after that we need to simply run recursion

			        if (element is RootStateElement)
			        {
				        // A root element carries no bound value of its own, so its container is
				        // walked directly.
				        element.Container.RefreshBoundState(
					        recursive, 
					        scope,
							frameId,
					        stack,
					        ref eventRefreshingValueHashCounter,
					        recursionGuard
				        );
				        continue;
			        }

			        // Plain scalar fields stop here; containers and collections are walked
			        // recursively whether or not their bound value changed.
			        element.TryRefreshBoundValue(scope, frameId, stack);

			        if (!element.ElementInfo.DataType.IsContainer && !element.ElementInfo.DataType.IsCollection)
				        continue;
			        
			        // Collections that are not containers have each member's container walked; a
			        // null cached collection is skipped.
			        if (!element.ElementInfo.DataType.IsContainer && element.ElementInfo.DataType.IsCollection)
			        {
				        // ok, if collection, we have to do a little bit more work here
				        // we're going to iterate the collection and recursively walk
				        var collection = ((IStateElement<StateCollection>)element).GetCachedValue();
				        if (collection != null)
				        {
					        foreach (var value in collection.GetMembers())
					        {
						        value.MemberValue.RefreshBoundState(
							        recursive,
							        scope,
							        frameId,
							        stack,
							        ref eventRefreshingValueHashCounter,
							        recursionGuard
						        );
					        }
				        }
				        continue;
			        }

					// for a container only
			        // note that root state container is handled above so logically this is the code
			        // for a child state e.g. the Customer container of Contract

			        var childContainer = ((IStateElement<StateContainer>)element).GetCachedValue();
			        // A null cached child container is skipped rather than treated as an error.
			        childContainer?.RefreshBoundState(
						recursive, 
						scope,
						frameId,
						stack,
						ref eventRefreshingValueHashCounter,
						recursionGuard
			        );
				}
	        }
	        finally
	        {
		        scope.Engine.Instrument_StateRefresh(frameId, startTime);
	        }
        }

        /// <summary>
        /// Walks every container held in session state with recursion forced on.
        /// </summary>
        public static void RefreshAll(DependencyScope scope, long frameId, IValueStack stack)
        {
	        var startTime = scope.Engine.Timer.UtcNow;
	        try
	        {
		        var eventRefreshingValueHashCounter = 0;
		        var recursionGuard = new System.Collections.Generic.HashSet<StateContainer>();

				// get all tracked containers and refresh all event handler state
				var allContainers = scope.Engine.SessionState.GetContainers().ToArray();
		        foreach (var container in allContainers)
		        {
			        // note: important - getting all containers above includes any state for deleted/reverted objects
			        // these are guarded against here

			        if (!container.IsConnectedToSessionState)
				        continue;

			        container.RefreshBoundState(
				        recursive: true,
						scope,
				        frameId: frameId,
				        stack: stack,
				        stateRefreshStackDepth: ref eventRefreshingValueHashCounter,
				        checkedContainers: recursionGuard
			        );
		        }
	        }
	        finally
	        {
		        scope.Engine.Instrument_StateRefresh(frameId, startTime);
	        }
        }

        /// <summary>
        /// Builds call expressions so compiled rule functions invoke these refreshes with the
        /// scope, frame id and value stack of their compile context.
        /// </summary>
        public static class Expressions
        {
			/// <summary>
			/// Casting to a delegate type selects the intended overload of Refresh when taking its
			/// MethodInfo.
			/// </summary>
			static readonly MethodInfo _getRefreshElementMethodInfo = ((Action<IStateElement, bool, DependencyScope, long, IValueStack>)Refresh).Method;
			static readonly MethodInfo _getRefreshElementsMethodInfo = ((Action<IStateElement[], bool, DependencyScope, long, IValueStack>)Refresh).Method;
			static readonly MethodInfo _getRefreshAllMethodInfo = ((Action<DependencyScope, long, IValueStack>)RefreshAll).Method;

			public static Expression RefreshElement(FunctionCompileContext compileContext, Expression element, bool recursive)
	        {
		        return ExpressionFactory.Call(_getRefreshElementMethodInfo, element, Expression.Constant(recursive), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
	        }

			public static Expression RefreshElements(FunctionCompileContext compileContext, Expression elements, bool recursive)
	        {
		        return ExpressionFactory.Call(_getRefreshElementsMethodInfo, elements, Expression.Constant(recursive), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
	        }

			public static Expression RefreshAllState(FunctionCompileContext compileContext)
	        {
		        return ExpressionFactory.Call(_getRefreshAllMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
	        }
		}
    }
}
