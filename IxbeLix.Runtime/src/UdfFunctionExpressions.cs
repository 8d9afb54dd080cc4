/*
 * Builds expression-tree calls to Enumerable.ElementAt and Dictionary.TryGetValue, resolving each
 * MethodInfo once in a static constructor and reusing it.
 */
using IxbeLix.Runtime.Engine.ImplicitCasting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace IxbeLix.Runtime
{
    internal static class UdfFunctionExpressions
    {
        static readonly MethodInfo EnumerableElementAtMethodInfo;

        static UdfFunctionExpressions()
        {
            // Binding a typed delegate picks the IEnumerable overload at compile time; keeping its
            // generic definition lets any item type be closed later.
            Func<IEnumerable<object>, int, object> elementAtMethod = Enumerable.ElementAt;
            EnumerableElementAtMethodInfo = elementAtMethod.Method.GetGenericMethodDefinition();
        }

        public static Expression EnumerableElementAt<TItem>(Expression collection, Expression index)
        {
            // ElementAt takes an int index, so the index expression is cast to Int32 first.
            return Expression.Call(
                EnumerableElementAtMethodInfo.MakeGenericMethod(typeof(TItem)),
                collection,
                index.EnsureCastToInt32());
        }

        #region Dictionary TryGetValue

        /// <summary>
        /// Func cannot declare an out parameter, so this delegate gives TryGetValue's shape.
        /// </summary>
        private delegate TResult TryGetFunc<in TKey, TValue, out TResult>(TKey key, out TValue value);

        public static Expression DictionaryTryGetValue<TKey, TValue>(Expression dictionary, TKey key,
            ParameterExpression value)
        {
            // The key is baked in as a constant, and the value parameter receives the lookup
            // result through the out argument.
            return Expression.Call(dictionary,
                DictionaryTypeExpressions<TKey, TValue>.DictionaryTryGetValueMethodInfo,
                Expression.Constant(key), value);
        }

        /// <summary>
        /// Each TKey/TValue pair gets its own closed static class, so its MethodInfo is looked up
        /// once per pair.
        /// </summary>
        public static class DictionaryTypeExpressions<TKey, TValue>
        {
            static DictionaryTypeExpressions()
            {
                TryGetFunc<TKey, TValue, bool> tryGetMethod = new Dictionary<TKey, TValue>().TryGetValue;
                DictionaryTryGetValueMethodInfo = tryGetMethod.Method;
            }

            public static MethodInfo DictionaryTryGetValueMethodInfo { get; }
        }

        #endregion
    }

}
