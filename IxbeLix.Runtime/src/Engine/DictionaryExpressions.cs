/*
 * Builds expression-tree calls to Dictionary<TKey, TValue>.Add and to its indexer getter. The
 * MethodInfo for each is looked up once per closed generic type in the static constructor and
 * reused by every call.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Compiler;

namespace IxbeLix.Runtime.Engine
{
	public static class DictionaryExpressions<TKey, TValue>
	{
		private static MethodInfo _addMethodInfo;
		private static MethodInfo _itemPropertyInfo;

		static DictionaryExpressions()
		{
			_addMethodInfo = ((Action<TKey, TValue>)(new Dictionary<TKey, TValue>().Add)).Method;
			// Indexer access inside an expression lambda becomes a call to the getter method, so
			// the body is cast to MethodCallExpression to take that method.
			_itemPropertyInfo = ((MethodCallExpression)(((Expression<Func<Dictionary<TKey, TValue>, TValue>>)(e => e[default(TKey)])).Body)).Method;
		}

		public static Expression Add(Expression instanceExpression, Expression keyExpr, Expression valuExpression)
		{
			return ExpressionFactory.Call(instanceExpression, _addMethodInfo, keyExpr, valuExpression);
		}

		public static Expression Item(Expression instanceExpr, Expression keyExpr)
		{
			return ExpressionFactory.Call(instanceExpr, _itemPropertyInfo, keyExpr);
		}
	}
}
