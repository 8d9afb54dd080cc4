/*
 * Expression-tree extensions that turn a dynamically typed expression into the engine's enumerable
 * form, Enumerable.Cast<object> over IEnumerable, or into an IList cast.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Linq.Expressions;

    using IxbeLix.Runtime.Engine.Compiler;

    [System.Reflection.Obfuscation]
    internal static class MetaHelpers
    {
        public static Expression ToEngineEnumerable(this Expression ienumerable)
        {
            // The Convert to IEnumerable throws InvalidCastException at run time when the value is
            // not enumerable.
            return ExpressionFactory.Call(typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(typeof(object)), Expression.Convert(ienumerable, typeof(IEnumerable)));
        }

        public static Expression ToEngineCollection(this Expression ilist)
        {
            return Expression.Convert(ilist, typeof(IList));
        }
    }
}
