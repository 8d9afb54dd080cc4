using System.Diagnostics;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	[global::System.Reflection.Obfuscation]
	internal class DebugLogger : Logger
	{
		/// <summary>
		/// Outputs the LogEntry's ErrorText using the Debug writer (using the WriteLine method).
		/// </summary>
		/// <param name="entry">LogEntry object being written with this logger.</param>
		protected override void OnWrite(ILogEntry entry, bool bypassLevelCheck)
		{
#if DEBUG
			Debug.WriteLine(this.GetLogEntry(entry).ToString());
#endif
		}
	}
}
