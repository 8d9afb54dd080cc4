/*
 * Builds the "Util" object that scripts reach: type tests, conversions, array and collection
 * builders, and StaticInteropHelper wrappers that expose static members of framework types. Each
 * call to Make returns a new ScriptObject. The ToArray entries route through three MakeArray
 * overloads that end in one loop, and ToEnum goes through MakeEnum, which resolves an enum type by
 * name and parses a value. When RepositoryConfig.RestrictEndPointAssemblyAccess is set, the
 * script's Type entry is backed by the nested TypeInterop instead of System.Type, and its GetType
 * overloads call TypeUtils.EnsureAssemblyAllowedForDynamicInstantiation before Type.GetType.
 */
namespace IxbeLix.Runtime.Scripting
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using IxbeLix.Repository.Configuration;
    using IxbeLix.Runtime.Engine.ImplicitCasting;

    /// <summary>
    /// This class is the static container for all exposed script interop and utility.
    /// This include the statics under the Util object in script as well as the namespace statics available.
    /// </summary>
    internal class Interop
    {
        private Interop()
        {
        }

        /// <summary>
        /// Each entry is either a delegate, which scripts call, or a StaticInteropHelper, whose
        /// member reads and calls bind through SIHMetaObject in ScriptObject.cs.
        /// </summary>
        public static ScriptObject Make(IElementContext context)
        {
            ScriptObject ret = new ScriptObject { Class = "Util" };
            // These three tests match exact runtime types only, so a boxed int gives false for
            // IsNativeInteger and an array or any other IList gives false for IsNativeCollection.
            ret.Set("IsNativeInteger", new Func<object, bool>(obj => obj is long));
            ret.Set("IsNativeDecimal", new Func<object, bool>(obj => obj is decimal));
            ret.Set("IsNativeCollection", new Func<object, bool>(obj => obj is List<object>));
            // new Guid(string) throws FormatException for a malformed string and
            // ArgumentNullException for null.
            ret.Set("ToGuid", new Func<string, Guid>(s => new Guid(s)));
            ret.Set("ToEnum", new Func<string, string, object>(MakeEnum));
            // ToArray and ToArrayWithTransform share the name MakeArray, and the delegate type
            // decides which overload each one gets.
            ret.Set("ToArray", new Func<IEnumerable, Type, Array>(MakeArray));
            ret.Set("ToArrayWithTransform", new Func<IEnumerable, Type, ScriptFunction, Array>(MakeArray));
            // The engine view is copied into a new List<object>, so later changes to the result do
            // not touch the source.
            ret.Set("ToCollection", new Func<IEnumerable, IList>(ienum => new List<object>(TypeHelpers.ToEngineEnumerable(ienum))));
            ret.Set("CreateDictionary", new Func<IDictionary<string, object>>(() => new Dictionary<string, object>()));

            // A script read such as Util.DateTime.Now binds through StaticInteropHelper to the
            // static get_Now of DateTime.
            ret.Set("DateTime", new StaticInteropHelper(typeof(DateTime)));
            ret.Set("Guid", new StaticInteropHelper(typeof(Guid)));
            ret.Set("TimeSpan", new StaticInteropHelper(typeof(TimeSpan)));
            ret.Set("Math", new StaticInteropHelper(typeof(Math)));

            ret.Set("String", new StaticInteropHelper(typeof(string)));
            // With the restriction on, Util.Type offers only what TypeInterop declares (its
            // GetType overloads and EmptyTypes) instead of every static member of System.Type.
            var typeInterop = RepositoryConfig.RestrictEndPointAssemblyAccess ? typeof(TypeInterop) : typeof(Type);
            ret.Set("Type", new StaticInteropHelper(typeInterop));
            ret.Set("Convert", new StaticInteropHelper(typeof(Convert)));
            ret.Set("Regex", new StaticInteropHelper(typeof(System.Text.RegularExpressions.Regex)));
            ret.Set("Enum", new StaticInteropHelper(typeof(Enum)));
            // Calls to New bind through CreateInstanceHelper, which takes the type name from the
            // second call argument and passes the rest to the constructor.
            ret.Set("New", new CreateInstanceHelper());

            // Each conversion targets a nullable type, so the delegate's return type can carry
            // null.
            ret.Set("ToInt", new Func<object, long?>(ImplicitCaster.Convert<long?>));
            ret.Set("ToNumber", new Func<object, decimal?>(ImplicitCaster.Convert<decimal?>));
            ret.Set("ToString", new Func<object, string>(ImplicitCaster.Convert<string>));
            ret.Set("ToBool", new Func<object, bool?>(ImplicitCaster.Convert<bool?>));
            ret.Set("ToDateTime", new Func<object, DateTime?>(ImplicitCaster.Convert<DateTime?>));
            ret.Set("ToDate", new Func<object, Date?>(ImplicitCaster.Convert<Date?>));

            // MidpointRounding is an enum, and its constants are public static fields, so a read
            // such as Util.MidpointRounding.AwayFromZero is served by the GetField path of
            // SIHMetaObject.
            ret.Set("MidpointRounding", new StaticInteropHelper(typeof(MidpointRounding)));
            return ret;
        }

        private static Array MakeArray(IEnumerable ienum, Type elementType)
        {
            // The identity transform stores each element unchanged.
            return MakeArray(ienum, elementType, obj => obj);
        }

        private static Array MakeArray(IEnumerable ienum, Type elementType, ScriptFunction transform)
        {
            // null goes in the slot where ScriptObject.Invoke passes the receiver, so the script
            // transform runs with no this object and gets the element as its argument.
            return MakeArray(ienum, elementType, obj => transform.Invoke(null, obj));
        }

        private static Array MakeArray(IEnumerable ienum, Type elementType, Func<object, object> transform)
        {
            // Count walks the engine sequence once to size the array, and ElementAt then fetches
            // each index again, so the source must yield the same items in the same order every
            // time it is enumerated. For example, ["a","b"] with typeof(string) gives a string[2].
            // SetValue throws InvalidCastException when a transformed value cannot be stored as
            // elementType.
            var engineEnum = TypeHelpers.ToEngineEnumerable(ienum);
            var count = Enumerable.Count(engineEnum);
            var ret = Array.CreateInstance(elementType, count);
            for (int i = 0; i < count; i++)
                ret.SetValue(transform(Enumerable.ElementAt(engineEnum, i)), i);
            return ret;
        }

        private static object MakeEnum(string fqtn, string value)
        {
            // An empty string is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(fqtn))
                throw new ArgumentNullException("fqtn");
            if (string.IsNullOrEmpty(value))
                throw new ArgumentNullException("value");
            // Runs before the name is resolved, so TypeUtils.GetType only sees names that pass
            // this call.
            TypeUtils.EnsureAssemblyAllowedForDynamicInstantiation(fqtn);
            var type = TypeUtils.GetType(fqtn);
            // A name that resolves to no type, or to a type that is not an enum, gets its own
            // engine exception.
            if (type == null)
                throw EngineExceptionFactory.ValuesCannotLoadType(fqtn);
            if (!type.GetTypeInfo().IsEnum)
                throw EngineExceptionFactory.ValuesEnumIsNotAnEnumeratedType(fqtn);
            try
            {
                // Enum.Parse is case-sensitive and takes a member name, comma-separated names, or
                // a numeric string. A number with no named member, such as "99", still parses to
                // that value.
                dynamic ret = Enum.Parse(type, value);
                return ret;
            }
            catch
            {
                // Any exception from Parse is replaced by the engine's own error, which names both
                // the value and the type.
                throw EngineExceptionFactory.ValuesUnableToResolveValueForEnumeratedType(value, fqtn);
            }
        }


        [System.Reflection.Obfuscation]
        internal static class TypeInterop
        {
            public static Type GetType(string typeName)
            {
                TypeUtils.EnsureAssemblyAllowedForDynamicInstantiation(typeName);
                // With throwOnError false, a name that cannot be found returns null instead of
                // throwing.
                return Type.GetType(typeName, false);
            }

            public static Type GetType(string typeName, bool throwOnError)
            {
                TypeUtils.EnsureAssemblyAllowedForDynamicInstantiation(typeName);
                return Type.GetType(typeName, throwOnError);
            }

            /// <summary>
            /// Declared as a public static field so that SIHMetaObject's GetField lookup serves
            /// Util.Type.EmptyTypes.
            /// </summary>
            public static readonly Type[] EmptyTypes = Type.EmptyTypes;
        }
    }
}
