using System;
using System.Globalization;
using System.Text;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Logging.LogEntries
{
	/// <summary>
	/// A log entry as the loggers write it; ToString gives the one-line text form, followed by
	/// the details on the next lines when there are any.
	/// </summary>
	internal class LogEntry : ILogEntry
	{
		public LogEntry(string logName, object sender, LogLevel level, string message, string details)
		{
			Timestamp = DateTime.Now;
			LogName = logName;
			Sender = GetSenderName(sender);
			Level = level;
			Message = message;
			Details = details;
		}

		/// <summary>
		/// A copy of another entry.
		/// </summary>
		public LogEntry(ILogEntry entry)
		{
			Timestamp = entry.Timestamp;
			LogName = entry.LogName;
			Sender = entry.Sender;
			Level = entry.Level;
			Message = entry.Message;
			Details = entry.Details;
		}

		public DateTime Timestamp { get; }

		public LogLevel Level { get; }

		public string LogName { get; }

		public string Sender { get; }

		public string Message { get; }

		public string Details { get; }

		public override string ToString()
		{
			var sb = new StringBuilder();
			sb.Append(Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
			sb.Append(" [").Append(Level).Append("] ");
			if (!string.IsNullOrEmpty(LogName))
				sb.Append(LogName).Append(' ');
			if (!string.IsNullOrEmpty(Sender))
				sb.Append('(').Append(Sender).Append(") ");
			sb.Append(Message);
			if (!string.IsNullOrEmpty(Details))
				sb.Append(Environment.NewLine).Append(Details);
			return sb.ToString();
		}

		/// <summary>
		/// Text senders are used as they are, types give their full name and any other object
		/// the full name of its type.
		/// </summary>
		private static string GetSenderName(object sender)
		{
			if (sender == null)
				return null;
			var text = sender as string;
			if (text != null)
				return text;
			var type = sender as Type;
			if (type != null)
				return type.FullName;
			return sender.GetType().FullName;
		}
	}
}
