/*
 * Holds a script made of prolog and source text and re-parses it lazily on a background work item
 * when either changes. Scope queries are answered from the resulting list of displays. Setting
 * PrologCode or SourceCode marks the unit dirty only when the text actually differs. Each query
 * calls ParseIfNeeded first, which waits up to DefaultParseTimeout for CompilationUnitWorkItem to
 * hand back a display list or an exception through the two handlers. Globals added with
 * AddGlobalVariable reach the parser as this unit's own dictionary instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Microsoft.Scripting;

using System.Reflection;
using System.Reflection.Emit;
using System.Collections;
using IxbeLix.Authoring.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.IntelliSense.Parser;
using IxbeLix.Runtime.Scripting.IntelliSense.Parser;
using IxbeLix.Runtime.Scripting.IntelliSense.Utilities;
using IxbeLix.Runtime.Scripting.IntelliSense.WorkItems;
using IxbeLix.Runtime.Scripting.Reflection;

namespace IxbeLix.Runtime.Scripting.IntelliSense
{
    /// <summary>
    /// Represents a CompilationUnit for the IntelliSense parser
    /// </summary>
    [Obfuscation(ApplyToMembers = true)]
    class CompilationUnit
    {
        // Fields...
        private static readonly SourceLocation DefaultSourceLocation =
            new SourceLocation(0, 1, 1);
        private static readonly TimeSpan DefaultParseTimeout = TimeSpan.FromSeconds(10);
        private readonly TypeResolver _typeResolver;
        private readonly ObjectGraphWalker _objectWalker;
        /// <summary>
        /// Keys are the SymbolIds of the names. GetVariablesUnwind casts each value to
        /// RSObjectInfo, so a value of any other type makes that call throw InvalidCastException.
        /// </summary>
        private readonly Dictionary<SymbolId, object> _globalVariables = new Dictionary<SymbolId, object>();

        private Guid _guid;
        private string _namespace;
        private string _prologCode;
        private string _sourceCode;
        private bool _dirty;
        private bool _hasErrors;
        /// <summary>
        /// Replaced wholesale by the success handler. It starts empty, so queries before a
        /// successful parse see no displays.
        /// </summary>
        private List<Display> _displayList = new List<Display>();
        // Properties...
        public Guid Guid { get { return _guid; } set { _guid = value; } }
        public string Namespace { get { return _namespace ?? String.Empty; } set { _namespace = value; } }
        /// <summary>
        /// The ordinal comparison means assigning identical text leaves the unit clean and skips a
        /// re-parse.
        /// </summary>
        public string PrologCode { get { return _prologCode ?? String.Empty; } set { if (String.CompareOrdinal(_prologCode, value) != 0) { _prologCode = value; _dirty = true; } } }
        public string SourceCode { get { return _sourceCode ?? String.Empty; } set { if (String.CompareOrdinal(_sourceCode, value) != 0) { _sourceCode = value; _dirty = true; } } }
        public bool HasErrors { get { return _hasErrors; } }
        // Plumbing...
        public CompilationUnit()
        {
            // Without a resolver the walker gets null, and BeginParse passes the same null
            // _typeResolver to the work item.
            _objectWalker = new ObjectGraphWalker(null);
        }
        public CompilationUnit(TypeResolver typeResolver)
        {
            _typeResolver = typeResolver;
            _objectWalker = new ObjectGraphWalker(_typeResolver);
        }

        // Methods...
        public RSObjectInfo GetObjectInfo(string name)
        {
            return GetObjectInfo(name, DefaultSourceLocation);
        }
        public RSObjectInfo GetObjectInfo(string name, SourceLocation location)
        {
            ParseIfNeeded();
            if (PrologCode.Length > 0)
            {
                location = new SourceLocation(location.Index + PrologCode.Length, location.Line + PrologCode.Split(new[] { '\n' }).Length, location.Column);
            }
            var display = GetDisplay(location);

            return _objectWalker.GetObjectInfo(_displayList, display, name);
        }
        public RSObjectInfo GetObjectInfo(string sourceCode, string name, SourceLocation location)
        {
            // Assigning the text marks the unit dirty only if it changed, so the lookup re-parses
            // only in that case.
            SourceCode = sourceCode;
            return GetObjectInfo(name, location);
        }

        public RSObjectInfo[] GetVariables(SourceLocation location)
        {
            // Unlike GetObjectInfo, this method does not shift the location for the prolog.
            ParseIfNeeded();

            var display = GetDisplay(location);
            if (display != null)
            {
                // Entries whose value is not an RSObjectInfo come back as null elements; the
                // method returns null only when there are no displays at all.
                return display.ActivationRecord.Items.Select(
                    pair => pair.Value as RSObjectInfo).ToArray();
            }
            return null;
        }
        /// <summary>
        /// Collects the globals first, then walks from the display GetDisplay picks back to the
        /// first display, adding the items of each one whose span contains the location. Contains
        /// drops duplicates, so an object keeps the position where it was first seen.
        /// </summary>
        public RSObjectInfo[] GetVariablesUnwind(SourceLocation location)
        {
            List<RSObjectInfo> variables = new List<RSObjectInfo>();
            ParseIfNeeded();

            Display lastDisplay = GetDisplay(location);
            Stack<Display> displayStack = new Stack<Display>();
            // When GetDisplay returns null the break never runs, and all displays are pushed.
            foreach (Display display in _displayList)
            {
                displayStack.Push(display);
                if (ReferenceEquals(lastDisplay, display))
                {
                    break;
                }
            }

            // Global stuff...
            foreach (RSObjectInfo globalVariable in _globalVariables.Values)
            {
                if (!variables.Contains(globalVariable))
                {
                    variables.Add(globalVariable);
                }
            }

            while (displayStack.Count > 0)
            {
                Display offerDisplay = displayStack.Pop();
                // Displays before the matched one are still skipped unless their own span contains
                // the location too.
                if (SourceSpanUtils.SpanContainsLocation(offerDisplay.Span, location))
                {
                    foreach (var rsObjectInfo in offerDisplay.ActivationRecord.Items.Select(pair => pair.Value as RSObjectInfo))
                    {
                        if (!variables.Contains(rsObjectInfo))
                        {
                            variables.Add(rsObjectInfo);
                        }
                    }
                }
            }
            return variables.ToArray();
        }
        public void AddGlobalVariable(string name, object value)
        {
            if (String.IsNullOrEmpty(name))
            {
                // An empty name is rejected with the same exception type as a null name.
                throw new ArgumentNullException("name");
            }
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Dictionary.Add throws ArgumentException if the name was already added.
            _globalVariables.Add(SymbolTable.StringToId(name), value);
        }
        /// <summary>
        /// Scans a reversed copy, so the last display in list order whose span contains the
        /// location wins. It falls back to the first display when none contains the location, and
        /// returns null only when the list is empty.
        /// </summary>
        private Display GetDisplay(SourceLocation location)
        {
            List<Display> dl = new List<Display>(_displayList);
            dl.Reverse();
            foreach (Display display in dl)
            {
                if (SourceSpanUtils.SpanContainsLocation(display.Span, location))
                {
                    return display;
                }
            }
            if (_displayList.Count > 0)
            {
                return _displayList[0];
            }
            return null;
        }
        /// <summary>
        /// A ';' anywhere in either text counts, even inside a string literal or comment, because
        /// this is a plain substring test.
        /// </summary>
        private bool HasStatements
        {
            get
            {
                // if we don't have any statements, append a dummy statement at the end of the sourcecode
                return (!String.IsNullOrEmpty(_sourceCode) && _sourceCode.Contains(";")) || (!String.IsNullOrEmpty(_prologCode) && _prologCode.Contains(";"));
            }
        }
        private void ParseIfNeeded()
        {
            if (_dirty)
            {
                if (!HasStatements)
                {
                    // Writes the field directly, so the setter does not mark the unit dirty again;
                    // "x" becomes "x;null;" and a null source becomes ";null;". The added text
                    // stays in SourceCode, so assigning the original text again compares unequal
                    // and triggers another parse.
                    _sourceCode = _sourceCode + ";" + "null;";
                }
                Parse();
                // Cleared once the wait returns, whether or not the work item finished within the
                // timeout.
                _dirty = false;
            }
        }
        private void Parse()
        {
            // Blocks for up to DefaultParseTimeout; on timeout the previous display list stays
            // until the success handler replaces it.
            BeginParse().AsyncWaitHandle.WaitOne(DefaultParseTimeout);
        }
        private IAsyncResult BeginParse()
        {
            var sourceCode = PrologCode + SourceCode;
            var monitor = new ReflectionWorkItemMonitor();
            ThreadManager.QueueWorkItem(new CompilationUnitWorkItem(sourceCode, RuleScriptCompilationErrorHandler,
                RuleScriptCompilationSuccessHandler, _globalVariables, _typeResolver), monitor);
            ThreadManager.ProcessQueue();
            return monitor;
        }
        private void RuleScriptCompilationErrorHandler(Exception exception)
        {
            // The flag is set before the wrapping exception is thrown, so HasErrors reports the
            // failure even if that exception is caught elsewhere. The old display list is kept.
            _hasErrors = true;
            throw new Exception("Error while parsing the irScript.", exception);
        }
        private void RuleScriptCompilationSuccessHandler(List<Display> displayList)
        {
            _displayList = displayList;
            _hasErrors = false;
        }
    }
}
