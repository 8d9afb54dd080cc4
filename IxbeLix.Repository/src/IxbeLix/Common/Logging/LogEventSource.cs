using System;

namespace IxbeLix.Common.Logging
{
	/// <summary>
	/// Lets code that has no log of its own raise log messages; each message is passed to the
	/// handler given at construction.
	/// </summary>
	public class LogEventSource
	{
		private readonly EventHandler<LogEventArgs> _handler;

		public LogEventSource(EventHandler<LogEventArgs> handler)
		{
			_handler = handler;
		}

		/// <summary>
		/// Passes the message to the handler, with the sender it comes from.
		/// </summary>
		public void Log(object sender, LogEventArgs args)
		{
			_handler?.Invoke(sender, args);
		}
	}
}
