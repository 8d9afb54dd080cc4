/*
 * Sends email through an SMTP server taken from repository mail-server info, unless an address set
 * by Override is in effect. SendMail validates its arguments, builds one message with sender,
 * recipients, body and attached files, and sends it synchronously. The nested Expressions class
 * wraps that call as an expression node for compiled code.
 */
using IxbeLix.Repository.Infos;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net.Mail;
using IxbeLix.Runtime.Engine.Compiler;
using System.Linq;

namespace IxbeLix.Runtime.Engine.Data
{
	internal class MailServerConnection : IMailServerConnection
	{
		readonly IMailServerInfo _info;
		/// <summary>
		/// When not null, this replaces the info's server address for later sends until
		/// ClearOverride resets it.
		/// </summary>
		string _serverAddressOverride;


		public MailServerConnection(IMailServerInfo info)
		{
			_info = info;
		}


		public string Name
		{
			get { return _info.Name; }
		}


		public void ClearOverride()
		{
			_serverAddressOverride = null;
		}


		public void Override(string serverAddress)
		{
			_serverAddressOverride = serverAddress;
		}


		/// <summary>
		/// Returns true once the message is sent, and any failure surfaces as an exception instead.
		/// Whitespace-only text counts as missing and throws ArgumentNullException.
		/// </summary>
		public bool SendMail(string fromAddress, string fromName, string toAddresses, bool isHtml, string subject,
			string message, IEnumerable<string> attachmentFileNames)
		{
			if (String.IsNullOrWhiteSpace(fromAddress))
			{
				throw new ArgumentNullException("fromAddress");
			}
			if (String.IsNullOrWhiteSpace(fromName))
			{
				throw new ArgumentNullException("fromName");
			}
			if (String.IsNullOrWhiteSpace(toAddresses))
			{
				throw new ArgumentNullException("toAddresses");
			}
			if (String.IsNullOrWhiteSpace(subject))
			{
				throw new ArgumentNullException("subject");
			}

			// Only the sender is rejected for commas, while recipients are split on them below.
			if (fromAddress.IndexOf(',') >= 0)
			{
				throw IntegrationExceptionFactory.StateMailServerAddressHasOneOrMoreCommas(fromAddress);
			}

			using (var client = new SmtpClient(_serverAddressOverride ?? _info.ServerAddress))
			{
				// Copying the file names to an array enumerates the sequence once, and a null
				// sequence throws here.
				string[] attachments = attachmentFileNames.ToArray();
				using (var mailMessage = new MailMessage())
				{
					mailMessage.From = new MailAddress(fromAddress, fromName);
					// Recipients may be separated by commas or semicolons; a blank entry, such as from
					// a trailing comma, is skipped.
					foreach (string toAddress in toAddresses.Split(',', ';').Select(addr=>addr.Trim()).Where(addr=>addr.Length > 0))
					{
						mailMessage.To.Add(new MailAddress(toAddress));
					}
					mailMessage.IsBodyHtml = isHtml;
					mailMessage.Subject = subject;
					mailMessage.Body = message;
					foreach (string attachmentFilename in attachments)
					{
						mailMessage.Attachments.Add(new Attachment(attachmentFilename));
					}
					client.Send(mailMessage);
				}
			}
			return true;
		}


		public static class Expressions
		{
			static readonly System.Reflection.MethodInfo _getSendMethodInfo;


			static Expressions()
			{
                // A connection with null info is created only to name its SendMail method, and the
                // constructor just stores the argument, so nothing is dereferenced.
                _getSendMethodInfo = MethodInfoExtensions.GetInterfaceDefinition(new Func<string, string, string, bool, string, string, IEnumerable<string>, bool>(new MailServerConnection(null).SendMail).Method, typeof(IMailServerConnection));
			}

            public static Expression SendMail(Expression connection, Expression fromAddress, Expression fromName, Expression toAddresses,
				Expression isHtml, Expression subject, Expression message, Expression attachments)
			{
				return ExpressionFactory.Call(connection, _getSendMethodInfo,
					fromAddress, fromName, toAddresses, isHtml, subject, message, attachments);
			}
		}
	}
}
