/*
 * Builds LINQ expression trees that call StateCollection members, so compiled engine code can act
 * on a collection at run time. The static constructor resolves each MethodInfo and the Count
 * PropertyInfo once, by binding delegates to a throwaway instance. Each factory method then wraps
 * ExpressionFactory.Call around a collection expression. Operations that change the collection add
 * the compile context's scope, frame id and value stack expressions as trailing arguments, in the
 * order the target signatures expect. Overload pairs choose between creating a new member and
 * inserting a given container.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Repository;

// ReSharper disable CheckNamespace
namespace IxbeLix.Runtime.Engine.State
{
	partial class StateCollection
	{
		public static class Expressions
		{
			private static readonly MethodInfo _getMemberMethodInfo;
			private static readonly MethodInfo _logicalAddMethodInfo;
			private static readonly MethodInfo _logicalAddWithContainerMethodInfo;
			private static readonly MethodInfo _addMethodInfo;
			private static readonly MethodInfo _addWithContainerMethodInfo;
			private static readonly MethodInfo _clearMethodInfo;
			private static readonly MethodInfo _removeMethodInfo;
			private static readonly MethodInfo _logicalClearMethodInfo;
			private static readonly MethodInfo _sortMethodInfo;
			private static readonly MethodInfo _getElementMethodInfo;
			private static readonly PropertyInfo _countPropertyInfo;

			static Expressions()
			{
				// The instance comes from the private constructor and only serves as a delegate
				// target for reading MethodInfo. None of these delegates is invoked, so its null
				// fields are never touched.
				StateCollection collection = new StateCollection();
				_getMemberMethodInfo = new Func<int, StateContainer>(collection.GetMember).Method;
				_logicalAddMethodInfo = new Func<int, DependencyScope, long, IValueStack, StateContainer>(collection.LogicalAdd).Method;
                // The delegate type selects the LogicalAdd overload that takes an existing
                // StateContainer rather than creating one.
                _logicalAddWithContainerMethodInfo = new Func<int, StateContainer, DependencyScope, long, IValueStack, StateContainer>(collection.LogicalAdd).Method;
                _addMethodInfo = new Func<DependencyScope, long, IValueStack, StateContainer>(collection.Add).Method;
                // The "add with container" call is bound to Append, which validates and attaches
                // the given member.
                _addWithContainerMethodInfo = new Func<StateContainer, DependencyScope, long, IValueStack, StateContainer>(collection.Append).Method;
                _clearMethodInfo = new Action<DependencyScope, long, IValueStack>(collection.Clear).Method;
				_removeMethodInfo = new Action<int, DependencyScope, long,  IValueStack>(collection.Remove).Method;
				_logicalClearMethodInfo = new Action<DependencyScope, long, IValueStack>(collection.LogicalClear).Method;
				_sortMethodInfo = new Action<Func<IEnumerable<StateContainer>, IEnumerable<StateContainer>>, DependencyScope, long, IValueStack>(collection.Sort).Method;
				// The method is resolved against IEngineCollection<StateContainer> through
				// GetInterfaceDefinition, and the call expression targets that result.
				_getElementMethodInfo = new Func<CollectionElement>(collection.GetElement).Method.GetInterfaceDefinition(typeof(IEngineCollection<StateContainer>));
                Expression<Func<StateCollection, int>> countExpr = c => c.Count;
                // UnwrapConversionExpression removes any conversion node around the lambda body,
                // so the MemberExpression for Count, and its PropertyInfo, can be read directly.
                _countPropertyInfo = (PropertyInfo)((MemberExpression)TypeUtils.UnwrapConversionExpression(countExpr.Body)).Member;

			}

			public static Expression GetMember(Expression collection, Expression oneBasedIndex)
			{
				// The index expression is passed through without conversion, so it must already be
				// typed as int. Remove, by contrast, applies EnsureCastToInt32.
				return ExpressionFactory.Call(collection, _getMemberMethodInfo, oneBasedIndex);
			}

            public static Expression LogicalAdd(FunctionCompileContext compileContext, Expression collection, Expression index)
            {
                // Argument order must match LogicalAdd(int, DependencyScope, long, IValueStack),
                // with the index first and the context values after it.
                return ExpressionFactory.Call(collection, _logicalAddMethodInfo, index, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression LogicalAdd(FunctionCompileContext compileContext, Expression collection, Expression index, Expression member)
            {
                return ExpressionFactory.Call(collection, _logicalAddWithContainerMethodInfo, index, member, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression Add(FunctionCompileContext compileContext, Expression collection)
            {
                return ExpressionFactory.Call(collection, _addMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr,  compileContext.ValueStackExpr);
            }

            public static Expression Add(FunctionCompileContext compileContext, Expression collection, Expression container)
            {
                return ExpressionFactory.Call(collection, _addWithContainerMethodInfo, container, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
            }

            public static Expression Clear(FunctionCompileContext compileContext, Expression collection)
			{
				return ExpressionFactory.Call(collection, _clearMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression Remove(FunctionCompileContext compileContext, Expression collection, Expression oneBasedIndex)
			{
				// EnsureCastToInt32 lets callers pass an index expression of another numeric type.
				return ExpressionFactory.Call(collection, _removeMethodInfo, oneBasedIndex.EnsureCastToInt32(), compileContext.ScopeExpr, compileContext.FrameIdExpr,  compileContext.ValueStackExpr);
			}

			public static Expression LogicalClear(FunctionCompileContext compileContext, Expression collection)
			{
				return ExpressionFactory.Call(collection, _logicalClearMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression Sort(FunctionCompileContext compileContext, Expression collection, Expression sorter)
			{
				return ExpressionFactory.Call(collection, _sortMethodInfo, sorter, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression GetElement(Expression collection)
			{
				// The element returned by GetElement is converted to IStateElement so callers get
				// the interface type.
				return Expression.Convert(ExpressionFactory.Call(collection, _getElementMethodInfo), typeof(IStateElement));
			}

			public static Expression Count(Expression collection)
			{
				return Expression.Property(collection, _countPropertyInfo);
			}
		}
	}
}
