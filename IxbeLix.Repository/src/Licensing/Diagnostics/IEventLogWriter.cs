/*
 * Writes an event log entry with its text, log level and optional details.
 */
using IxbeLix.Annotations;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Licensing.Diagnostics
{
	internal interface IEventLogWriter
	{
		void WriteEntry(string text, LogLevel logLevel, [CanBeNull] string? details=null);
	}
}
