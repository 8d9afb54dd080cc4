/*
 * Reports a rule application that failed to deserialize, keeping the source XML and a composed
 * message in State. Message returns that text instead of the empty base message, such as "Load
 * failed: bad (FormatException)". The cause is folded into the text and not kept as
 * InnerException.
 */
using System;
using System.Reflection;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents an exception encountered while deserializing the <see cref="RuleApplicationDef"/>.
	/// </summary>
	[Obfuscation(ApplyToMembers = true)]
	public class RuleAppDeserializationException : RepositoryServiceException
	{
		internal RuleAppDeserializationException(string message, Exception ex, string origXml)
			: base(string.Empty)
		{
			State["OrigXml"] = origXml;
			if (ex == null)
			{
				State["Message"] = message;
				return;
			}
			State["Message"] = message + ": " + ex.Message + " (" + ex.GetType().Name + ")";
		}

		public override string Message
		{
			get { return State["Message"]; }
		}

		public string OrigXml
		{
			get { return State["OrigXml"]; }
		}

		protected RuleAppDeserializationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

	}
}
