/*
 * Sends each licensing message to the global log under the fixed sender, then raises MessageLogged
 * with the same sender, text, details and level so subscribers see every entry.
 */
using System;
using IxbeLix.Annotations;
using Microsoft.Win32;

namespace IxbeLix.Repository.Licensing.Diagnostics
{
	internal class EventLogWriter : IEventLogWriter
	{
		const string sender = "Licensing";
		public event EventHandler<Logging.WriteLogEntryEventArgs> MessageLogged; 

		public void WriteEntry(string text, Common.Logging.LogLevel logLevel, [CanBeNull] string details = null)
		{
            Global.Log.LogItem(sender, text, details, logLevel);

            Logging.WriteLogEntryEventArgs args = new Logging.WriteLogEntryEventArgs(sender, text, details, logLevel);

			OnMessageLogged(args);
		}
		
		protected virtual void OnMessageLogged(Logging.WriteLogEntryEventArgs e)
		{
			// With no subscribers, the null-conditional call does nothing.
			MessageLogged?.Invoke(this, e);
		}
	}
}
