using System;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Logging.LogEntries
{
	/// <summary>
	/// One message on its way to the loggers.
	/// </summary>
	internal interface ILogEntry
	{
		DateTime Timestamp { get; }

		LogLevel Level { get; }

		/// <summary>
		/// The name of the log the entry was written to.
		/// </summary>
		string LogName { get; }

		/// <summary>
		/// The name of what wrote the entry (a type name, or the text given as sender).
		/// </summary>
		string Sender { get; }

		string Message { get; }

		/// <summary>
		/// Extra detail such as an exception's stack trace; may be null.
		/// </summary>
		string Details { get; }
	}
}
