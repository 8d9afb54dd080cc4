/*
 * Parses one script text and builds its display list as a ThreadManager work item. The outcome
 * goes back through one of two delegates supplied by the owner. The globals dictionary and
 * resolver are used exactly as given, so the generator sees the owner's dictionary contents at the
 * time the item executes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Authoring.Threading;
using IxbeLix.Runtime.IntelliSense.Parser;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using IxbeLix.Runtime.Scripting.Reflection;
using Microsoft.Scripting;
using Microsoft.Scripting.Ast;

namespace IxbeLix.Runtime.Scripting.IntelliSense.WorkItems
{
    internal class CompilationUnitWorkItem : IWorkItem
    {
        private readonly string _sourceCode;
        private Dictionary<SymbolId, object> _globalVariables;
        private readonly CompilationErrorHandler _compilationErrorHandler;
        private readonly CompilationSuccessHandler _compilationSuccessHandler;
        private readonly TypeResolver _typeResolver;

        public CompilationUnitWorkItem(string sourceCode, CompilationErrorHandler compilationErrorHandler,
            CompilationSuccessHandler compilationSuccessHandler, Dictionary<SymbolId, object> globalVariables, TypeResolver typeResolver)
        {
            _sourceCode = sourceCode;
            _globalVariables = globalVariables;
            _compilationErrorHandler = compilationErrorHandler;
            _compilationSuccessHandler = compilationSuccessHandler;
            _typeResolver = typeResolver;
        }

        #region IWorkItem Members

        public string TaskName
        {
            get { return "Compilation Unit Intellisense parsing"; }
        }

        public string TaskDescription
        {
            get { return (TaskName); }
        }

        /// <summary>
        /// Any exception from reading the script or generating metadata goes to the error handler
        /// instead of escaping OnExecute.
        /// </summary>
        public void OnExecute(object sender, DoWorkEventArgs e, IProgressUpdater updater)
        {
            try
            {
                // Main body of work...

                StatementNode node = TScriptReader.FromString(_sourceCode, true, false);
                var displayList = new IntelliSenseGenerator (_globalVariables, _typeResolver).GenerateMetadata (node);

                // This call is inside the try, so an exception raised by this MarshalDelegate call
                // is also routed to the error handler.
                ThreadManager.MarshalDelegate(_compilationSuccessHandler, displayList);
            }
            catch (Exception exception)
            {
                ThreadManager.MarshalDelegate(_compilationErrorHandler, exception);
            }
        }

        /// <summary>
        /// Nothing to release, since all results leave through the handlers.
        /// </summary>
        public void OnCleanup(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        #endregion
    }
}
