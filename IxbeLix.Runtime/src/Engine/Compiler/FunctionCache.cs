using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using IxbeLix.Runtime.Engine.Logic;

namespace IxbeLix.Runtime.Engine.Compiler
{
    /// <summary>
    /// Holds one instance of every concrete Function type in this assembly, keyed by its Id, and is
    /// filled once at construction.
    /// </summary>
    internal sealed class FunctionCache
    {
        private readonly Dictionary<Guid, Function> _functionCache;

        // |\ Constructor
        public FunctionCache()
        {
            // The whole assembly is scanned and every function instantiated here, so a failing
            // function constructor makes the cache constructor throw.
            _functionCache = CreateDictionaryViaAssemblyWalk();
        }

        // |\ Helper Methods
        [DebuggerStepThrough]
        private static Dictionary<Guid, Function> CreateDictionaryViaAssemblyWalk()
        {
            // The assembly is already loaded for execution; a reflection-only load of it would need each of its
            //   dependencies preloaded into the reflection-only context as well (Mono refuses the types otherwise).

            // |\ Load Type information from our assembly
            IEnumerable<Type> types;
            // |\ Get the current assembly
            var runtimeAssembly = typeof(FunctionCache).GetTypeInfo().Assembly;
            // GetTypes can fail partway through; the types that did load still form a usable set.
            try
            {
                // |\ Try to get all the types in the assmebly
                types = runtimeAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rtlex)
            {
                // |\ If we get an exception, the loadable types are in the Types property, can just swallow the rest of the info
                types = rtlex.Types.Where(type => (type != null));
            }

            // |\ Grab only the function classes and defining types
            //    |\ Grab our function base class
            var reflectionOnlyFunctionBase = types.First(type => type.FullName == typeof(Function).FullName);

            //    |\ Filter to only the classes we care about
            var functionDefiningTypes = types.Where(type => (!type.IsAbstract) && reflectionOnlyFunctionBase.IsAssignableFrom(type));

            // |\ Load the defining types into our function cache
            return functionDefiningTypes
                //    |\ We know these are function instances, so return typed instances
                .Select(functionType => (Function)Activator.CreateInstance(Type.GetType(functionType.FullName)))
                //    |\ Actually do the dictionary wrapping
                .ToDictionary(function => function.Id);
        }

        // |\ Query Interrogation
        internal bool TryGetValue(Guid functionId, out Function function) { return _functionCache.TryGetValue(functionId, out function); }
    }
}
