/*
 * Keeps process-wide registries of rule applications and compilation units in static lists and
 * answers name lookups against them. It also builds IntelliSense metadata for user-defined
 * functions and libraries by queuing work items on ThreadManager. GetObjectInfo asks a unit only
 * after AddCompilationUnit has built it and RegisterCompilationUnit has stored it; otherwise it
 * falls back to the libraries of CurrentApplication. All of this state is static, so every
 * CodeProvider instance shares the same lists and current application. The nested resolver maps
 * script type names to rule-application entities or loaded CLR types for the parser.
 */
using System;
using System.Collections.Generic;
using Microsoft.Scripting;

using System.Dynamic;
using System.Reflection;
using System.Reflection.Emit;
using IxbeLix.Authoring.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.UDFs;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using IxbeLix.Runtime.Scripting.IntelliSense.Reflection;
using IxbeLix.Runtime.Scripting.IntelliSense.Utilities;
using IxbeLix.Runtime.Scripting.IntelliSense.WorkItems;
using IxbeLix.Runtime.Scripting.Reflection;
using IntelliSenseScope = IxbeLix.Runtime.IntelliSense.Parser.IntelliSenseScope;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
    /// <summary>
    /// IntelliSense proxied CodeProvider executing on a background thread.
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    class CodeProvider : ICodeProvider
    {
        // Fields...
        public const string ContextName = "Context";
        public const string UtilName = "Util";
        public static readonly string ContextAssemblyName = typeof (IRuleExecutionContext).GetTypeInfo().Assembly.FullName;
        public static readonly string ContextTypeName = typeof (IRuleExecutionContext).FullName;
        /// <summary>
        /// Shared by every instance. RegisterApplication appends without checking for duplicates,
        /// so the same application can appear twice, and GetApplication returns the first match.
        /// </summary>
        public static List<RSApplicationInfo> RuleApplications = new List<RSApplicationInfo>();
        /// <summary>
        /// Follows the same rules as RuleApplications: duplicates are allowed, and a lookup by Guid
        /// returns the first registered entry.
        /// </summary>
        public static List<CompilationUnit> CompilationUnits = new List<CompilationUnit>();
        public static RSApplicationInfo _currentApplication;
        /// <summary>
        /// Backed by the static field, so setting it on one instance changes it for all instances
        /// and for GetObjectInfo's library fallback.
        /// </summary>
        public RSApplicationInfo CurrentApplication { get { return _currentApplication; } set { _currentApplication = value; } }
        // Methods...
        public RSApplicationInfo GetApplication(Guid guid)
        {
            // Linear scan in registration order; returns null when no application has the Guid.
            foreach (RSApplicationInfo application in RuleApplications)
            {
                if (application.Guid == guid)
                {
                    return application;
                }
            }
            return null;
        }
        public CompilationUnit GetCompilationUnit(Guid guid)
        {
            foreach (CompilationUnit compilationUnit in CompilationUnits)
            {
                if (compilationUnit.Guid == guid)
                {
                    return compilationUnit;
                }
            }
            return null;
        }
        public RSObjectInfo GetObjectInfo(CompilationUnit context, string name, SourceLocation location)
        {
            RSObjectInfo result = null;
            // The unit is asked only when it has been registered; an unregistered unit goes
            // straight to the library fallback.
            if (CompilationUnits.Contains(context))
            {
                result = context.GetObjectInfo(name, location);
                // A null answer from the unit falls through to the library search instead of being
                // returned.
                if (result != null)
                {
                    return result;
                }
            }
            // Check libraries...
            if (CurrentApplication != null)
            {
                foreach (RSLibraryInfo library in CurrentApplication.GetLibraries())
                {
                    // A library matches when its Name equals the unit's Namespace, which
                    // AddCompilationUnit sets to the library name. For example, a unit with
                    // Namespace "Math" asking for "Round" gets back the library "Math" itself, not
                    // the method, if that library holds a method named "Round".
                    if (library.Name == context.Namespace)
                    {
                        foreach (RSMethodInfo method in library.GetMethods())
                        {
                            if (method.Name == name)
                            {
                                return library;
                            }
                        }
                    }
                }
            }
            // Null here when neither the unit nor any library knew the name, or when no current
            // application is set.
            return result;
        }
        /// <summary>
        /// Seeds a unit with its script-visible globals. Call it at most once per unit, because
        /// AddGlobalVariable uses Dictionary.Add and throws when the same name is added again.
        /// </summary>
        public static void AddGlobalContexts(CompilationUnit compilationUnit)
        {
            // IRuleExecutionContext...

            RSObjectInfo rsr = IntelliSenseReflector.ReflectType(ContextAssemblyName, ContextTypeName);

            // The reflected context type is renamed to ContextName and registered under that name,
            // so scripts see it as Context whatever its CLR type name is.
            if (rsr != null)
            {
                rsr.Name = ContextName;
                compilationUnit.AddGlobalVariable(ContextName, rsr);
            }

            // The interop type keeps its reflected Name as its global name; each registration is
            // skipped when reflection returns null.
            RSObjectInfo utilRSR = IntelliSenseReflector.ReflectInteropType();

            if (utilRSR != null)
            {
                compilationUnit.AddGlobalVariable(utilRSR.Name, utilRSR);
            }
        }
        public static void RegisterCompilationUnit(CompilationUnit compilationUnit)
        {
            // No duplicate check; registering the same unit twice stores two references.
            CompilationUnits.Add(compilationUnit);
        }
        public static void UnregisterCompilationUnit(CompilationUnit compilationUnit)
        {
            // Remove deletes only the first occurrence, so a unit registered twice stays findable
            // until it has been unregistered twice.
            if (CompilationUnits.Contains(compilationUnit))
            {
                CompilationUnits.Remove(compilationUnit);
            }
        }
        public static void RegisterApplication(RSApplicationInfo applicationInfo)
        {
            RuleApplications.Add(applicationInfo);
        }
        public static void UnregisterApplication(RSApplicationInfo applicationInfo)
        {
            if (RuleApplications.Contains(applicationInfo))
            {
                RuleApplications.Remove(applicationInfo);
            }
        }
        /// <summary>
        /// Queues the work item and processes the queue but keeps no reference to the monitor, so
        /// it returns without waiting for the application info to be filled.
        /// </summary>
        public static void ParseRuleApplication(RSApplicationInfo rsApplicationInfo, RuleApplicationDef ruleAppDef)
        {
            var intelliSenseTypeResolver = new RuleApplicationIntelliSenseTypeResolver(ruleAppDef);
            var rsWorkItem = new RSApplicationInfoWorkItem(rsApplicationInfo, ruleAppDef, intelliSenseTypeResolver);
            ThreadManager.QueueWorkItem(rsWorkItem, new ReflectionWorkItemMonitor());
            ThreadManager.ProcessQueue();
        }
        /// <summary>
        /// Builds a unit for one UDF, keyed by the UDF's Guid and namespaced by the library name,
        /// and adds a matching RSMethodInfo to the library. The unit is not registered and has no
        /// globals yet, so the caller must do both before it answers lookups.
        /// </summary>
        public static CompilationUnit AddCompilationUnit(RSLibraryInfo libraryInfo, RuleApplicationDef ruleAppDef, UdfDef udf)
        {
            if (libraryInfo == null)
            {
                throw new ArgumentNullException("libraryInfo");
            }
            if (ruleAppDef == null)
            {
                throw new ArgumentNullException("ruleAppDef");
            }
            if (udf == null)
            {
                throw new ArgumentNullException("udf");
            }
            // The unit and the method share one resolver, so argument and bound return types
            // resolve against the same rule application.
            var intelliSenseTypeResolver = new RuleApplicationIntelliSenseTypeResolver(ruleAppDef);
            var compilationUnit = new CompilationUnit(intelliSenseTypeResolver);
            compilationUnit.Guid = udf.Guid;
            compilationUnit.Namespace = libraryInfo.Name;

            var rsMethodInfo = new RSMethodInfo { Name = udf.Name, Guid = udf.Guid };
            rsMethodInfo.Types = FunctionHelper.GetFunctionTypes(udf);
            rsMethodInfo.SetArguments(FunctionHelper.GetFunctionArguments(udf.FunctionArguments, intelliSenseTypeResolver));
            rsMethodInfo.ReturnType = FunctionHelper.GetFunctionReturnType(udf);
            rsMethodInfo.BoundReturnType = FunctionHelper.GetFunctionBoundReturnType(udf, intelliSenseTypeResolver);
            libraryInfo.AddMethod(rsMethodInfo);
            return compilationUnit;
        }
        /// <summary>
        /// Fills a new library info on the background queue and blocks for up to ten seconds. The
        /// same object is returned whether or not the wait finished, so it may still be incomplete
        /// if the work item is slow.
        /// </summary>
        public static RSLibraryInfo AddLibrary(RSApplicationInfo rsApplicationInfo, RuleApplicationDef ruleAppDef, UdfLibraryDef udfLibrary)
        {
            var intelliSenseTypeResolver = new RuleApplicationIntelliSenseTypeResolver(ruleAppDef);
            var rsLibraryInfo = new RSLibraryInfo { Guid = udfLibrary.Guid, Name = udfLibrary.Name };
            var monitor = new ReflectionWorkItemMonitor();
            // Call Library Info work item
            var rsWorkItem = new RSLibraryInfoWorkItem(rsApplicationInfo, rsLibraryInfo, ruleAppDef, udfLibrary, intelliSenseTypeResolver);
            Authoring.Threading.ThreadManager.QueueWorkItem(rsWorkItem, monitor);
            Authoring.Threading.ThreadManager.ProcessQueue();
            monitor.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10));
            return rsLibraryInfo;
        }
        /// <summary>
        /// Resolves script type names against the rule application's entities first and loaded CLR
        /// types second.
        /// </summary>
        class RuleApplicationIntelliSenseTypeResolver : TypeResolver
        {
            private readonly RuleApplicationDef _ruleAppDef;
            public RuleApplicationIntelliSenseTypeResolver(RuleApplicationDef ruleAppDef)
            {
                _ruleAppDef = ruleAppDef;
            }

            public override Type Resolve(string typeName)
            {
                // Any entity name maps to typeof(EntityDef), so all entities share one CLR type
                // and GetEntityInfo is needed to tell them apart. An entity name also wins over a
                // CLR type of the same name.
                if (_ruleAppDef.Entities[typeName] != null)
                {
                    return typeof (EntityDef);
                }
                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and the core library, and gives null when nothing matches.
                if (Type.GetType(typeName) != null)
                {
                    return Type.GetType(typeName);
                }
                return null;
            }
            public override EntityDef GetEntityInfo(string typeName)
            {
                if (string.IsNullOrEmpty(typeName))
                {
                    return null;
                }

                EntityDef entityDef;

                // Only the part after the last dot is used. For "Ns.Sub.Customer", LastIndexOf
                // gives 6, so index is 7 and length is 15 - 7 = 8, leaving "Customer".
                if (typeName.Contains("."))
                {
                    var index = typeName.LastIndexOf(".") + 1;
                    var length = typeName.Length - index;
                    typeName = typeName.Substring(index, length);
                }

                // A name without a dot is looked up unchanged; a name that is not an entity
                // returns null.
                entityDef = _ruleAppDef.Entities[typeName];
                if (entityDef != null)
                {
                    return entityDef;
                }



                return null;
            }
            /// <summary>
            /// Finds a loaded assembly whose full or simple name matches and appends its full name
            /// to the type name. For example, "Ns.Order" with "Orders" becomes "Ns.Order,Orders,
            /// Version=..., Culture=..., PublicKeyToken=...".
            /// </summary>
            public override Type GetBoundAssemblyType(string assemblyName, string typeName)
            {
                var assemblyQualifiedTypeName = typeName;
                if (assemblyName != null)
                {
                    // Only assemblies already loaded into the current AppDomain are searched, and
                    // the break makes the first match win.
                    var ruleInteropAssemblies = AppDomain.CurrentDomain.GetAssemblies ();
                    foreach (var assembly in ruleInteropAssemblies)
                    {
                        if (assembly.GetName().FullName == assemblyName || assembly.GetName().Name == assemblyName)
                        {
                            assemblyQualifiedTypeName = assemblyQualifiedTypeName + "," + assembly.GetName()?.ToString ();
                            break;
                        }
                    }
                }
                // With a null assemblyName or no loaded match, the bare type name is used, which
                // can still resolve core-library or calling-assembly types.
                return Type.GetType(assemblyQualifiedTypeName);
            }
        }
    }
}
