using System;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	/// <summary>
	/// A simple writer that looks to the Console's available output streams.
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal class ConsoleLogger : Logger
	{
		/// <summary>
		/// Outputs the LogEntry's ErrorText to the Console (using the Write method).
		/// </summary>
		/// <param name="entry">LogEntry object being written with this logger.</param>
		protected override void OnWrite(ILogEntry entry, bool bypassLevelCheck)
		{
			// Each entry goes on its own line, prefixed with "- ".
			Console.WriteLine(string.Format("- {0}", this.GetLogEntry(entry)));
		}
	}
}
