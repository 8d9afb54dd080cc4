using System;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Logging
{
	/// <summary>
	/// A log entry that was written, passed on to those that listen for it.
	/// </summary>
	public class WriteLogEntryEventArgs : EventArgs
	{
		public WriteLogEntryEventArgs(object sender, string text, string details, LogLevel logLevel)
		{
			Sender = sender;
			Text = text;
			Details = details;
			LogLevel = logLevel;
		}

		public object Sender { get; }

		public string Text { get; }

		/// <summary>
		/// Extra detail; may be null.
		/// </summary>
		public string Details { get; }

		public LogLevel LogLevel { get; }
	}
}
