using System;

namespace IxbeLix.Common.Logging
{
	/// <summary>
	/// A message raised by a LogEventSource, with the level it is to be logged at.
	/// </summary>
	public class LogEventArgs : EventArgs
	{
		public LogEventArgs(LogLevel level, string message)
		{
			Level = level;
			Message = message;
		}

		public LogLevel Level { get; }

		public string Message { get; }
	}
}
