using System;
using System.Collections;
using System.Diagnostics;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	/// <summary>
	/// Base of all loggers: a logger is made from its configuration (type name, level and
	/// options) and writes the entries at or below its level.
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal abstract class LoggerBase
	{
		/// <summary>
		/// The level set in the configuration; entries above it are not written.
		/// </summary>
		public LogLevel Level { get; set; }

		/// <summary>
		/// Takes the logger's options from the configuration.
		/// </summary>
		public abstract void Initialize(IDictionary options);

		/// <summary>
		/// Writes the entry if its level is enabled for this logger, or always when
		/// bypassLevelCheck is set. A failing logger never fails the caller; the failure goes to
		/// the trace listeners.
		/// </summary>
		public void Write(ILogEntry entry, bool bypassLevelCheck)
		{
			if (!bypassLevelCheck && !IsEnabled(entry.Level))
				return;

			try
			{
				OnWrite(entry, bypassLevelCheck);
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Logger '{GetType().Name}' failed to write a log entry: {e}");
			}
		}

		/// <summary>
		/// True if entries of the level are written by this logger.
		/// </summary>
		public bool IsEnabled(LogLevel level)
		{
			return level != LogLevel.None && Level != LogLevel.None && level <= Level;
		}

		protected abstract void OnWrite(ILogEntry entry, bool bypassLevelCheck);
	}
}
