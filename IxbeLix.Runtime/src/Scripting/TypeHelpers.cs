/*
 * Extension helpers that classify CLR types for the script binder and choose the meta object that
 * binds a value. The type tests group types as integer, decimal, intrinsic, enumerable, collection
 * or interop, and detect one-parameter Item indexers. CreateMetaObject applies these tests in a
 * fixed order to a target's LimitType and returns a specialized meta object, a null meta object or
 * whatever the caller's fallback produces. The interop type list is built once by reflecting over
 * framework assemblies when the class is first used.
 */
namespace IxbeLix.Runtime.Scripting
{
    using Common.Utilities;
    using System;
    using System.Collections.Generic;
    using System.Dynamic;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
	using Engine.Compiler;
	using Scripting;

    [Obfuscation]
    internal static class TypeHelpers
    {
        public static Expression MakeLikeExpression(Expression lhs, Expression rhs)
        {
            // object.ReferenceEquals tests identity only, so two separate string objects with the
            // same text, or any two boxed values, give false.
            return ExpressionFactory.Call(typeof (object).GetMethod("ReferenceEquals"), lhs, rhs);
        }

        public static bool IsConvertibleTargetType(this Type t)
        {
            // Byte and sbyte are listed here because IsIntegerType does not include them.
            return  t == typeof(bool) ||
                    t == typeof(char) ||
                    t == typeof(byte) ||
                    t == typeof(sbyte) ||
                    t.IsIntegerType() ||
                    t.IsDecimalType();
        }

        public static bool IsNullValue(this DynamicMetaObject dmo)
        {
            return dmo is NullMetaObject || dmo.Value == null;
        }

        public static bool IsDelegate(this Type t)
        {
            return typeof(Delegate).IsAssignableFrom(t);
        }

        public static IEnumerable<object> ToEngineEnumerable(this System.Collections.IEnumerable ienum)
        {
            return ienum.OfType<object>();
        }

        /// <summary>
        /// Looks for a public property named Item, the name C# gives indexers by default, with a
        /// getter and exactly one index parameter the key type can cast to; indexers with more
        /// parameters are ignored.
        /// </summary>
        public static bool HasGetIndexer(this Type t, Type keyType)
        {
            return t.GetProperties().Any(prop => prop.Name == "Item" &&
                                                 prop.GetGetMethod() != null &&
                                                 prop.GetIndexParameters().Count() == 1 &&
                                                 keyType.CanCastTo(prop.GetIndexParameters()[0].ParameterType));
        }
        public static bool HasSetIndexer(this Type t, Type keyType, Type valueType)
        {
            // Same search as HasGetIndexer, but it needs a setter and also requires that the value
            // type can cast to the indexer's type.
            return t.GetProperties().Any(prop => prop.Name == "Item" &&
                                                 prop.GetSetMethod() != null &&
                                                 prop.GetIndexParameters().Count() == 1 &&
                                                 keyType.CanCastTo(prop.GetIndexParameters()[0].ParameterType) && 
                                                 valueType.CanCastTo(prop.PropertyType));
        }

        public static bool IsEngineEnumerable(this Type t)
        {
            // GetInterface matches by name, and "IEnumerable" finds the non-generic interface,
            // which string also implements.
            return t == typeof(System.Collections.IEnumerable) || t.GetInterface("IEnumerable") != null;
        }

        public static bool IsEngineCollection(this Type t)
        {
            // Arrays implement the non-generic IList, so they count as collections here.
            return t == typeof(System.Collections.IList) || t.GetInterface("IList") != null;
        }

        public static bool IsEngineIntrinsic(this Type t)
        {
            // Types are compared exactly, so int or double are not intrinsic although long and
            // decimal are.
            return  t == typeof(long) ||
                    t == typeof(Decimal) ||
                    t == typeof(bool) ||
                    t == typeof(string) ||
                    t == typeof(DateTime) ||
                    t == typeof(ScriptObject) ||
                    t == typeof(ScriptFunction);
        }
        
        public static bool IsDecimalType(this Type t)
        {
            // Single and Double count as decimal types here along with Decimal.
            var typeCode = Type.GetTypeCode(t);
            switch (typeCode)
            {
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        public static bool IsIntegerType(this Type t)
        {
            // For an enum type GetTypeCode yields its underlying type's code, so enums also pass
            // this test, which is why CreateMetaObject checks for enums first.
            var typeCode = Type.GetTypeCode(t);
            switch (typeCode)
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
            }
            return false;
        }

        public static bool IsNumericType(this Type t)
        {
            return IsDecimalType(t) || IsIntegerType(t);
        }

        public static bool IsInteropType(this Type type)
        {
            // A type also counts when any listed type is assignable from it, so every Exception
            // subclass is an interop type.
            return InteropTypes.Contains(type) || InteropTypes.Any(t => t.IsAssignableFrom(type));
        }

        /// <summary>
        /// Filled once during static initialization from the iterator below, so the reflection scan
        /// runs only once.
        /// </summary>
        private static List<Type> InteropTypes = new List<Type>(_InteropTypes);

        private static IEnumerable<Type> _InteropTypes
        {
            get
            {
                yield return typeof (DateTime);
                yield return typeof (TimeSpan);
                yield return typeof (Guid);
                yield return typeof (Exception);
                yield return typeof (Type);

                // Takes every type, non-public ones included, in the assembly defining IEnumerable
                // whose namespace is System.Collections or System.Collections.Generic.
                foreach (Type t in typeof(System.Collections.IEnumerable).GetTypeInfo()
                                                                  .Assembly.GetTypes()
                                                                  .Cast<Type>()
                                                                  .Where(t => t.Namespace == "System.Collections" ||
                                                                              t.Namespace == "System.Collections.Generic"))
                {
                    yield return t;
                }

                // When this is the same assembly as above, its generic collection types appear
                // twice in the list, which changes no result of IsInteropType.
                foreach (Type t in typeof(System.Collections.Generic.Stack<>).GetTypeInfo()
                                                                .Assembly.GetTypes()
                                                                .Cast<Type>()
                                                                .Where(t => t.Namespace == "System.Collections.Specialized" ||
                                                                            t.Namespace == "System.Collections.Generic"))
                {
                    yield return t;
                }

                foreach (Type t in typeof(System.Text.RegularExpressions.Match).GetTypeInfo()
                                                                .Assembly.GetTypes()
                                                                .Cast<Type>()
                                                                .Where(t => t.Namespace == "System.Text.RegularExpressions"))
                {
                    yield return t;
                }
            }
        }

        public static DynamicMetaObject CreateMetaObject (DynamicMetaObject target, Func<DynamicMetaObject, DynamicMetaObject> customLogic)
        {
            // IList is tested before IEnumerable because every IList is also enumerable and should
            // get the collection meta object.
            if (target.LimitType.IsEngineCollection())
            {
                return new CollectionMetaObject(target.Expression, (System.Collections.IList)target.Value);
            }

            // String implements IEnumerable, so it is excluded here to reach StringMetaObject
            // below.
            if (target.LimitType.IsEngineEnumerable() && target.LimitType != typeof(string))
            {
                return new EnumerableMetaObject(target.Expression, (System.Collections.IEnumerable)target.Value);
            }

            // Enums must be caught before the integer test, which would also accept them.
            if (target.LimitType.GetTypeInfo().IsEnum)
            {
                return new EnumMetaObject(target.Expression, target.Value);
            }

            if (target.LimitType == typeof(DateTime))
            {
                return new DateMetaObject(target.Expression, (DateTime)target.Value);
            }

            if (target.LimitType == typeof(bool))
            {
                return new BooleanMetaObject(target.Expression, (bool)target.Value);
            }

            if (target.LimitType == typeof(string))
            {
                return new StringMetaObject(target.Expression, (string)target.Value);
            }
            
            if (target.LimitType.IsIntegerType())
            {
                return new IntegerMetaObject(target.Expression, target.Value);
            }

            if (target.LimitType.IsDecimalType())
            {
                return new DecimalMetaObject(target.Expression, target.Value);
            }

            // DateTime is in the interop list but is already taken above, so this test only sees
            // the remaining types.
            if (target.LimitType.IsInteropType())
            {
                return new InteropMetaObject(target.Expression, target.Value);
            }

            // The null test runs after all type tests; its rule adds a restriction that the
            // expression is null, so it is reused only for null values.
            if (target.IsNullValue())
            {
                return new NullMetaObject(target.Expression, target.Restrictions.Merge(BindingUtils.GetNullableExpressionRestriction(target.Expression)));
            }

            // default behavior:
            return customLogic(target);
        }
        
    }
}
