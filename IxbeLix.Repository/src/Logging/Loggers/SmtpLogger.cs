using System;
using System.Collections;
using System.Net.Mail;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	/// <summary>
	/// Sends an email out to someone using System.Net.Mail
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal class SmtpLogger : Logger
	{
		#region local vars
		private string _smtpServer=null;
		private string _to=null;
		private string _from=null;
		private string _subject=null;
		#endregion

		#region OnWrite
		/// <summary>
		/// Sends the log entry out as an email.
		/// </summary>
		/// <param name="entry">LogEntry to write</param>
		protected override void OnWrite(ILogEntry entry, bool bypassLevelCheck)
		{
			LogEntry logEntry = this.GetLogEntry(entry);

			// A null _smtpServer makes SmtpClient use the host from the mail settings in the
			// application configuration.
			using (var mailClient = new SmtpClient(_smtpServer))
			{
				mailClient.Send(_from, _to, _subject, logEntry.ToString());
			}
		}
		#endregion

		#region Initialize
		/// <summary>
		/// Options to be used are :
		/// smtpServer=name of the web(smtp) server to use
		/// to=The email address of who the email will be sent to.
		/// from=The email address of who the email is coming from.
		/// subject=The subject line of the email that is sent.
		/// </summary>
		/// <param name="options">Hashtable of settings</param>
		public override void Initialize(IDictionary options)
		{
			// A value that is not a string makes the cast throw an InvalidCastException.
			_smtpServer = (string)options["smtpServer"];
			_to = (string)options["to"];
			_from = (string)options["from"];
			_subject = (string)options["subject"];

			// Convert.ToString turns null into an empty string, so a missing option and an empty
			// option both throw.
			if (Convert.ToString((object)_to) == "")
			{
				throw new RuleException("The SmtpLogger requires the 'to' option in the application configuration file.");
			}
			if (Convert.ToString((object)_from) == "")
			{
				throw new RuleException("The SmtpLogger requires the 'from' option in the application configuration file.");
			}
			if (Convert.ToString((object)_subject) == "")
			{
				throw new RuleException("The SmtpLogger requires the 'subject' option in the application configuration file.");
			}

		}
		#endregion
	}
}
