/*
 * Defines the script exception types. The base class records an error code, the span and the
 * span's start line and column. A parse exception tags its message as a parse error, and a compile
 * exception wraps a build failure. A runtime exception carries the value a script threw, or the
 * CLR failure, with the location and a copy of the call stack taken from RuntimeScriptInformation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Scripting;
using RSLocation = IxbeLix.Runtime.Scripting.RSParser.ParserSourceLocation;


namespace IxbeLix.Runtime.Scripting
{
	internal abstract class ScriptException : ApplicationException
	{
		protected ScriptException(RuntimeErrorMessage message, SourceSpan span)
			: base(message.ToString())
		{
			// The line and column come from the span's start only; the end is kept only in Span.
			SourceLine = span.Start.Line;
			SourceColumn = span.Start.Column;
			Span = span;
			this.RuntimeErrorCode = message.ErrorCode;
		}

		protected ScriptException(RuntimeErrorMessage message, SourceSpan span, Exception inner)
			: base(message.ToString(), inner)
		{
			SourceLine = span.Start.Line;
			SourceColumn = span.Start.Column;
			Span = span;
			this.RuntimeErrorCode = message.ErrorCode;
		}


		public RuntimeErrorCode RuntimeErrorCode { get; private set; }

		public int SourceLine { get; private set; }

		public int SourceColumn { get; private set; }

		public SourceSpan Span { get; private set; }

	}
    /// <summary>
    /// Exception raised when a script fails to parse.
    /// </summary>
    internal class ScriptParserException : ScriptException
    {
        public ScriptParserException(RuntimeErrorMessage message, RSLocation location)
            : base(RuntimeErrorMessageFactory.ParseErrorTagWithErrorMessage(message.ToString()), location.ToSpan())
        {
            // Only this constructor sets StatementType, from the parser rule; the other
            // constructors leave it null.
            StatementType = location.Rule;
        }

        /// <summary>
        /// The start and end are the same point, which gives a zero-width span at the token.
        /// </summary>
        public ScriptParserException(RuntimeErrorMessage message, int line, int column, int tokenIndex) :
            base(RuntimeErrorMessageFactory.ParseErrorTagWithErrorMessage(message.ToString()), new SourceSpan(new SourceLocation(tokenIndex, line, column), new SourceLocation(tokenIndex, line, column))) 
        {
        }

        public ScriptParserException(RuntimeErrorMessage message, SourceSpan span)
            : base(RuntimeErrorMessageFactory.ParseErrorTagWithErrorMessage(message.ToString()), span)
        {
        }

        /// <summary>
        /// Gets the logical statement type that generated this exception.
        /// </summary>
        public string StatementType { get; private set; }
    }

    /// <summary>
    /// Exception raised when an exception is thrown when a script is being compiled.
    /// </summary>
    internal class ScriptCompilerException : ScriptException
    {
       public ScriptCompilerException(Exception inner)
			: this(SourceSpan.None, inner)
        {
        }

        public ScriptCompilerException(SourceSpan span, Exception inner)
            : base(RuntimeErrorMessageFactory.ErrorOccurredDuringScriptCompilation(), span, inner)
        {
        }
    }

    /// <summary>
    /// Exception raised when a script throws an unhandled exception.
    /// </summary>
    internal class ScriptRuntimeException : ScriptException
    {
		public ScriptRuntimeException(object value, RuntimeScriptInformation scriptInfo)
			: base(RuntimeErrorMessageFactory.ScriptRuntimeExceptionPassthru(value is string ? value.ToString() : string.Empty), scriptInfo.SourceLocation)
        {
            Value = value;
			// Holds a copy of the call-stack collection, so ScriptStackTrace reflects the
			// stack when the exception was created.
			_stackTrace = new List<string>(scriptInfo.CallStack);
        }

		public ScriptRuntimeException(Exception inner, RuntimeScriptInformation scriptInfo)
			: base(RuntimeErrorMessageFactory.ErrorOccurredDuringScriptExecution(), scriptInfo.SourceLocation, inner)
        {
            // For a wrapped CLR failure, Value holds this exception's own formatted message, not
            // the inner exception.
            Value = Message;
			_stackTrace = new List<string>(scriptInfo.CallStack);
        }

        public object Value { get; protected set; }

		private IEnumerable<string> _stackTrace;
		public string ScriptStackTrace { 
			get
			{
				var sb = new StringBuilder();
				// Each recorded call becomes one line. The list was copied from a Stack, so the
				// most recent call comes first.
				foreach (var s in _stackTrace)
					sb.AppendLine(s);
				return sb.ToString();
			}
		}
    }
}
