/*
 * Scans a single user-defined function library into an RSLibraryInfo, adds it to the shared
 * RSApplicationInfo and keeps its methods current through repository change events. Unlike the
 * application-wide scan, it registers no compilation units for existing functions; units are
 * created only when a function is added later. Handlers locate the library by Guid in
 * RSApplicationInfo, not through the _rsLibraryInfo field.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.WorkItems
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using IxbeLix.Authoring.Threading;
    using IxbeLix.Repository;
    using IxbeLix.Runtime.Scripting.IntelliSense.Utilities;
    using IxbeLix.Runtime.Scripting.Reflection;
    using IxbeLix.Repository.UDFs;

    internal class RSLibraryInfoWorkItem : IWorkItem
    {
        private readonly RSApplicationInfo _rsApplicationInfo;
        private readonly RSLibraryInfo _rsLibraryInfo;
        private readonly RuleApplicationDef _ruleAppDef;
        private readonly UdfLibraryDef _udfLibrary;
        private readonly TypeResolver _typeResolver;

        public RSLibraryInfoWorkItem(RSApplicationInfo rsApplicationInfo, RSLibraryInfo rsLibraryInfo, RuleApplicationDef ruleAppDef,UdfLibraryDef udfLibrary, TypeResolver typeResolver )
        {
            _rsApplicationInfo = rsApplicationInfo;
            _rsLibraryInfo = rsLibraryInfo;
            _ruleAppDef = ruleAppDef;
            _udfLibrary = udfLibrary;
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
        /// Handlers are attached with += each time this runs, so a second run attaches them again.
        /// </summary>
        public void OnExecute(object sender, DoWorkEventArgs e, IProgressUpdater updater)
        {
            _udfLibrary.Renamed += udfLibrary_Renamed;

            List<RSMethodInfo> methods = new List<RSMethodInfo>();
            foreach (UdfDef udf in _udfLibrary.UserDefinedFunctions)
            {
                RSMethodInfo rsMethodInfo = new RSMethodInfo { Name = udf.Name, Guid = udf.Guid };
                udf.Renamed += udf_Renamed;
                udf.ReturnTypeInfoChanged += udf_ReturnTypeInfoChanged;
                udf.FunctionArgumentsChanged += udf_FunctionArgumentsChanged;

                rsMethodInfo.Types = FunctionHelper.GetFunctionTypes(udf);
                rsMethodInfo.SetArguments(FunctionHelper.GetFunctionArguments(udf.FunctionArguments, _typeResolver));
                rsMethodInfo.ReturnType = FunctionHelper.GetFunctionReturnType(udf);
                rsMethodInfo.BoundReturnType = FunctionHelper.GetFunctionBoundReturnType(udf, _typeResolver);
                methods.Add(rsMethodInfo);
            }
            _udfLibrary.UserDefinedFunctions.UdfAdded += UserDefinedFunctions_UdfAdded;
            _udfLibrary.UserDefinedFunctions.UdfRemoved += UserDefinedFunctions_UdfRemoved;

            // Methods are set before the library is added, so the library joins RSApplicationInfo
            // already filled.
            _rsLibraryInfo.SetMethods(methods.ToArray());
            _rsApplicationInfo.AddLibrary(_rsLibraryInfo);
        }

        void UserDefinedFunctions_UdfAdded(object sender, RuleRepositoryDefChangeEventArgs e)
        {
			// The library is looked up through the new function's Parent. A definition that is not
			// a UdfDef is passed on as null.
			CompilationUnit cu = CodeProvider.AddCompilationUnit(_rsApplicationInfo.GetLibraryInfo(e.Def.Parent.Guid), e.Def.ThisRuleApp, e.Def as UdfDef);
            // Only Renamed is attached to a function added later, so this item does not track that
            // function's return-type or argument changes.
            e.Def.Renamed += udf_Renamed;
            CodeProvider.AddGlobalContexts(cu);
            CodeProvider.RegisterCompilationUnit(cu);  
        }

        private void UserDefinedFunctions_UdfRemoved(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            // The direct cast throws InvalidCastException if the sender is not a UdfDefCollection.
            UdfDefCollection udfCollection = (UdfDefCollection)sender;
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(udfCollection.Parent.Guid);  

            if (rsLibraryInfo != null)
            {
                // Only the first method matching the removed Guid is dropped, and a library that
                // is not in the cache is skipped.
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

            if(rsLibraryInfo != null)
            {
                rsLibraryInfo.Name = e.Def.Name;
            }
        }

        /// <summary>
        /// The library comes from the function's Parent rather than from the sender. Every method
        /// with the matching Guid takes the new name.
        /// </summary>
        private void udf_Renamed(object sender, RuleRepositoryDefChangeEventArgs e)
        {
            RSLibraryInfo rsLibraryInfo = _rsApplicationInfo.GetLibraryInfo(e.Def.Parent.Guid);

            if (rsLibraryInfo != null)
            {
                foreach (RSMethodInfo rsMethodInfo in rsLibraryInfo.GetMethods())
                {
                    if (rsMethodInfo.Guid == e.Def.Guid)
                    {
                        rsMethodInfo.Name = e.Def.Name;
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes ReturnType and BoundReturnType for the matching method; a None return type
        /// gives a null ReturnType.
        /// </summary>
        private void udf_ReturnTypeInfoChanged(object sender, RuleRepositoryDefChangeEventArgs e)
        {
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
        /// Types and argument descriptions are rebuilt together so they keep the same length and
        /// order.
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
    }
}
