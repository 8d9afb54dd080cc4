using System.Collections;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	/// <summary>
	/// Base of the loggers that write a LogEntry's text; the options of the configuration are
	/// kept for the logger to read.
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal abstract class Logger : LoggerBase
	{
		/// <summary>
		/// The options the logger was initialized with; never null after Initialize.
		/// </summary>
		protected IDictionary Options { get; private set; }

		public override void Initialize(IDictionary options)
		{
			Options = options ?? new Hashtable();
		}

		/// <summary>
		/// The entry as a LogEntry, copying it when it is another kind of ILogEntry.
		/// </summary>
		protected LogEntry GetLogEntry(ILogEntry entry)
		{
			return entry as LogEntry ?? new LogEntry(entry);
		}
	}
}
