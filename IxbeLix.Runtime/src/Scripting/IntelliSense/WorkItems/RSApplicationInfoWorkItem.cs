/*
 * Builds the IntelliSense picture of every user-defined function library in a rule application and
 * keeps it current. OnExecute scans each library and function, creates RSLibraryInfo and
 * RSMethodInfo entries through FunctionHelper, registers a compilation unit per function body and
 * hooks repository change events. The handlers then patch the cached RSApplicationInfo by matching
 * Guids. Every handler finds its library through RSApplicationInfo.GetLibraryInfo, so changes to a
 * library that is not in the cache are ignored.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.WorkItems
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using IxbeLix.Authoring.Threading;
    using IxbeLix.Repository;
    using IxbeLix.Runtime.Scripting.Reflection;
    using IxbeLix.Runtime.Scripting.IntelliSense.Utilities;
    using IxbeLix.Repository.UDFs;

    internal class RSApplicationInfoWorkItem : IWorkItem
    {
        private readonly RSApplicationInfo _rsApplicationInfo;
        private readonly RuleApplicationDef _ruleAppDef;
        private readonly TypeResolver _typeResolver;

        public RSApplicationInfoWorkItem(RSApplicationInfo rsApplicationInfo, RuleApplicationDef ruleAppDef, TypeResolver typeResolver)
        {
            _rsApplicationInfo = rsApplicationInfo;
            _ruleAppDef = ruleAppDef;
            _typeResolver = typeResolver;
        }

        public string TaskDescription
        {
            get { return TaskName; }
        }

        public string TaskName
        {
            get { return "irScript IntelliSense Parsing"; }
        }

        /// <summary>
        /// Handlers are attached with += on each run, so executing the item twice on the same
        /// definitions attaches each handler twice.
        /// </summary>
        public void OnExecute(object sender, DoWorkEventArgs e, IProgressUpdater updater)
        {
            List<RSLibraryInfo> libraries = new List<RSLibraryInfo>();

            foreach (UdfLibraryDef udfLibrary in _ruleAppDef.UdfLibraries)
            {
                RSLibraryInfo rsLibraryInfo = new RSLibraryInfo { Guid = udfLibrary.Guid, Name = udfLibrary.Name };
                udfLibrary.Renamed += udfLibrary_Renamed;

                List<RSMethodInfo> methods = new List<RSMethodInfo>();
                foreach (UdfDef udf in udfLibrary.UserDefinedFunctions)
                {
                    RSMethodInfo rsMethodInfo = new RSMethodInfo { Name = udf.Name, Guid = udf.Guid };
                    udf.Renamed += udf_Renamed;
                    udf.ReturnTypeInfoChanged += udf_ReturnTypeInfoChanged;
                    udf.FunctionArgumentsChanged += udf_FunctionArgumentsChanged;

                    rsMethodInfo.Types = FunctionHelper.GetFunctionTypes(udf);
                    rsMethodInfo.ReturnType = FunctionHelper.GetFunctionReturnType(udf);
                    rsMethodInfo.BoundReturnType = FunctionHelper.GetFunctionBoundReturnType(udf, _typeResolver);
                    rsMethodInfo.SetArguments(FunctionHelper.GetFunctionArguments(udf.FunctionArguments, _typeResolver));
                    methods.Add(rsMethodInfo);

                    // Each function body becomes its own compilation unit, keyed by the function's
                    // Guid and namespaced by the library name. Global contexts are added to the
                    // unit before it is registered.
                    CompilationUnit cu = new CompilationUnit(_typeResolver)
                    {
                        Guid = udf.Guid,
                        SourceCode = udf.FunctionBody.FormulaText,
                        Namespace = udfLibrary.Name
                    };
                    CodeProvider.AddGlobalContexts(cu);
                    CodeProvider.RegisterCompilationUnit(cu);
                }
                
                udfLibrary.UserDefinedFunctions.UdfAdded += udfLibrary_udfAdded;
                udfLibrary.UserDefinedFunctions.UdfRemoved += udfLibrary_udfRemoved;
                
                rsLibraryInfo.SetMethods(methods.ToArray());
                libraries.Add(rsLibraryInfo);
            }
            
                _ruleAppDef.UdfLibraries.LibraryAdded += udfLibraries_LibraryAdded;
                _ruleAppDef.UdfLibraries.LibraryRemoved += udfLibraries_LibraryRemoved;
            
            // Cached is set only after every scanned library has been published.
            _rsApplicationInfo.SetLibraries(libraries.ToArray());
            _rsApplicationInfo.Cached = true;
        }

        private void udfLibraries_LibraryAdded(object sender, RuleRepositoryDefChangeEventArgs e)
        {
        }

        private void udfLibraries_LibraryRemoved(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            // Removal is matched by the library's Guid; a library that is not in the cache is
            // skipped.
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(e.Def.Guid);
            if (rsLibraryInfo != null)
            {
                _rsApplicationInfo.RemoveLibrary(rsLibraryInfo);
            }
        }

        /// <summary>
        /// A function added after the scan gets a compilation unit and the same Renamed,
        /// return-type and argument handlers the scan attaches.
        /// </summary>
        private void udfLibrary_udfAdded(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            UdfDefCollection udfCollection = AssertSendingUdfCollection(sender);
            // The library entry is found through the collection's parent.
            // AssertSendingUdfCollection accepts either the collection or a function as the
            // sender.
            CompilationUnit cu = CodeProvider.AddCompilationUnit(_rsApplicationInfo.GetLibraryInfo(udfCollection.Parent.Guid), e.Def.ThisRuleApp, e.Def as UdfDef);
            // Renamed is attached to any added definition, but the return-type and argument
            // handlers only when it is a UdfDef.
            e.Def.Renamed += udf_Renamed;
            UdfDef addedUdf = e.Def as UdfDef;
            if (addedUdf != null)
            {
                addedUdf.ReturnTypeInfoChanged += udf_ReturnTypeInfoChanged;
                addedUdf.FunctionArgumentsChanged += udf_FunctionArgumentsChanged;
            }
            CodeProvider.AddGlobalContexts(cu);
            CodeProvider.RegisterCompilationUnit(cu);
        }

        private void udfLibrary_udfRemoved(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            UdfDefCollection udfCollection = AssertSendingUdfCollection(sender);
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(udfCollection.Parent.Guid);

            if (rsLibraryInfo != null)
            {
                // Only the first method carrying the removed definition's Guid is removed.
                RSMethodInfo rsMethodInfo = rsLibraryInfo.GetMethods().FirstOrDefault(method => method.Guid == e.Def.Guid);

                if (rsMethodInfo != null)
                {
                    rsLibraryInfo.RemoveMethod(rsMethodInfo);
                }
            }
        }

        private void udfLibrary_Renamed(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(e.Def.Guid);
            if (rsLibraryInfo != null)
            {
                rsLibraryInfo.Name = e.Def.Name;
            }
        }

        /// <summary>
        /// Unlike the return-type and argument handlers, this one finds the library through the
        /// sender's collection, so it needs the sender to be a UdfDef or its collection.
        /// </summary>
        private void udf_Renamed(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            UdfDefCollection udfCollection = AssertSendingUdfCollection(sender);
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(udfCollection.Parent.Guid);

            if (rsLibraryInfo != null)
            {
                // Every method with the matching Guid is renamed, not just the first.
                foreach (RSMethodInfo rsMethodInfo in rsLibraryInfo.GetMethods())
                {
                    if (rsMethodInfo.Guid == e.Def.Guid)
                    {
                        rsMethodInfo.Name = e.Def.Name;
                    }
                }
            }
        }

        private void udf_ReturnTypeInfoChanged(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            // The library is found through the definition's Parent. The return type is then
            // recomputed from the UdfDef, and a None return type gives a null ReturnType.
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(e.Def.Parent.Guid);

            if (rsLibraryInfo != null)
            {
                foreach (RSMethodInfo rsMethodInfo in rsLibraryInfo.GetMethods())
                {
                    if (rsMethodInfo.Guid == e.Def.Guid)
                    {
                        UdfDef udf = e.Def as UdfDef;
                        rsMethodInfo.ReturnType = FunctionHelper.GetFunctionReturnType(udf);
                        rsMethodInfo.BoundReturnType = FunctionHelper.GetFunctionBoundReturnType(udf, _typeResolver);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes both the argument type list and the argument descriptions, so the two keep
        /// the same length and order.
        /// </summary>
        private void udf_FunctionArgumentsChanged(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(e.Def.Parent.Guid);
            
            if (rsLibraryInfo != null)
            {
                foreach (RSMethodInfo rsMethodInfo in rsLibraryInfo.GetMethods())
                {
                    if (rsMethodInfo.Guid == e.Def.Guid)
                    {
                        UdfDef udf = e.Def as UdfDef;
                        rsMethodInfo.Types = FunctionHelper.GetFunctionTypes(udf);
                        rsMethodInfo.SetArguments(FunctionHelper.GetFunctionArguments(udf.FunctionArguments, _typeResolver));
                    }
                }
            }
        }

        public void OnCleanup(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Maps a sender to its function collection. A collection is returned as is, and a function
        /// gives its ParentCollection. Any other sender throws through ExceptionFactory, and a null
        /// sender fails on GetType with a NullReferenceException.
        /// </summary>
        private UdfDefCollection AssertSendingUdfCollection(object sender)
        {
            if (sender is UdfDefCollection)
                return sender as UdfDefCollection;
            if (sender is UdfDef)
                return (sender as UdfDef).ParentCollection as UdfDefCollection;
            throw ExceptionFactory.UnexpectedType(sender.GetType());
        }
    }
}
