/*
 * A public rule exception that summarizes a RuleExecutionLog. Its message quotes the first error
 * and counts the rest, and its inner exception is that first error's exception. The log is
 * serialized as an XML string and deserialized again when the exception is restored. Source and
 * StackTrace are forwarded to the inner exception when there is one. The nested debug view renders
 * the errors and the log as text tables and writes them to the console.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using IxbeLix.Common.Exceptions;
using IxbeLix.Internal;

namespace IxbeLix.Runtime
{
	[Serializable]
	public class RuntimeException : RuleException
	{
		private readonly RuleExecutionLog _log;

		/// <summary>
		/// The log must hold at least one error message, because First() throws
		/// InvalidOperationException on an empty collection.
		/// </summary>
		internal RuntimeException(RuleExecutionLog log)
			: base(FormatMessage(log), GetInnerException(log))
		{
			this._log = log;
		}

		/// <summary>
		/// Leaves _log null, so ErrorMessages is empty and Log returns null.
		/// </summary>
		internal RuntimeException(string message, Exception inner)
			: base(message, inner)
		{
		}

		protected RuntimeException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			if (info == null)
				throw new ArgumentNullException("info");

			var serializedLog = info.GetString("_log");

			// An empty or whitespace string means no log was stored, so _log stays null.
			if (!string.IsNullOrWhiteSpace(serializedLog))
			{
				this._log = RuleExecutionLog.Deserialize(serializedLog);
			}
		}

		[SecurityPermissionAttribute(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			if (info == null)
				throw new ArgumentNullException("info");
			base.GetObjectData(info, context);

			// A missing log is stored as null, which the deserialization constructor then skips.
			info.AddValue("_log", _log == null ? null : _log.GetXml());
		}

		private static Exception GetInnerException(RuleExecutionLog log)
		{
			return log.ErrorMessages.First().Exception;
		}

		private static string FormatMessage(RuleExecutionLog log)
		{
			// With three errors this gives: Rule execution error: "<first error>", and 2 others.
			// With one error the suffix is empty.
			return String.Format("Rule execution error: \"{0}\"{1}", log.ErrorMessages.First(), log.ErrorMessages.Count > 1 ? String.Format(", and {0} others", log.ErrorMessages.Count - 1) : String.Empty);
		}

		#region Infrastructure

		public override string Source
		{
			get
			{
				if (InnerException == null)
					return base.Source;

				return this.InnerException.Source;
			}
			// Assignments are ignored. The value always comes from the getter.
			set
			{
			}
		}

		public override string StackTrace
		{
			get
			{
				if (InnerException == null)
					return base.StackTrace;

				return InnerException.StackTrace;
			}
		}

		public Collection<ErrorLogMessage> ErrorMessages
		{
			get
			{
				if (_log != null)
				{
					return _log.ErrorMessages;
				}

				// Returns a new empty collection on each call when there is no log.
				return new Collection<ErrorLogMessage>(Enumerable.Empty<ErrorLogMessage>());
			}
		}

		public RuleExecutionLog Log
		{
			get { return this._log; }
		}

		#endregion

		#region Debugging

		/// <summary>
		/// Builds a new debug view on each access. The view only reads from the exception.
		/// </summary>
		internal RuntimeExceptionDebug Debug { get { return new RuntimeExceptionDebug(this); } }
		internal class RuntimeExceptionDebug
		{
			private RuntimeException _runtimeException;
			internal RuntimeExceptionDebug(RuntimeException runtimeException)
			{
				_runtimeException = runtimeException;
			}

			#region Errors

			internal string ErrorsDebugTable
			{
				get
				{
					// Writes one row per error, with Code, then SourceElementId when present, then
					// Description. A table can therefore hold rows with different columns.
					string result = "";
					if (!_runtimeException.ErrorMessages.Any())
					{
						result = "No errors found";
					}
					else
					{

						FormattedTextTable debugTable = new FormattedTextTable();

						foreach (var error in _runtimeException.ErrorMessages)
						{
							debugTable.AddRow();
							debugTable.AddCell("Code", string.Format("{0}", error.RuntimeErrorCode));
							if (error.SourceElementId != null)
							{
								debugTable.AddCell("SourceElementId", error.SourceElementId);
							}
							debugTable.AddCell("Description", error.Description);
						}

						result = debugTable.ToString();
					}

					return result;
				}
			}

			internal void DumpErrorsToDebug()
			{
				WriteToDebug(ErrorsDebugTable);
			}

			#endregion

			#region Execution Log

			internal string LogDebugTable
			{
				get
				{
					var executionLog = _runtimeException.Log;
					if (executionLog == null)
					{
						return "Execution log is null";
					}
					// A null log yields a fixed notice instead of throwing.
					return executionLog.Debug().LogDebugTable;
				}
			}

			internal void DumpLogToDebug()
			{
				WriteToDebug(LogDebugTable);
			}

			#endregion
			private void WriteToDebug(string text)
			{
				// Writes to the console, not to a debugger trace.
				Console.WriteLine(text);
			}
		}
		#endregion
	};
}
