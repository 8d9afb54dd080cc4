/*
 * Reports failed security validation of a rule application. It can carry the validation errors,
 * serialized as XML in State, so they cross serialization with the rest of the exception.
 * ValidationErrors deserializes that XML on each read, and ToString lists each error's message
 * ahead of the standard exception text.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when security ruleapp validation fails. The exception 
	/// <see cref="ValidationErrors"/> collection contains detailed security errors.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class RepositorySecurityException : RepositoryServiceException
	{
		internal RepositorySecurityException()
		{
		}
		internal RepositorySecurityException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Serializes under the invariant culture so that culture-sensitive values are written the
		/// same way whatever the thread's culture. The getter reads under the same culture so that
		/// the round trip matches.
		/// </summary>
		internal RepositorySecurityException(string message, RuleApplicationValidationErrorCollection errorMessages)
			: base(message)
		{
			using (CultureUtility.SwitchThreadCultureToInvariant())
			{
				State["ValidationErrors"] = XmlSerializationUtility.ObjectToXMLEx(errorMessages);
			}
		}
		internal RepositorySecurityException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#region - Constructors -
		protected RepositorySecurityException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion
		
		public RuleApplicationValidationErrorCollection ValidationErrors
		{
			get
			{
				using (CultureUtility.SwitchThreadCultureToInvariant())
				{
					return (RuleApplicationValidationErrorCollection) XmlSerializationUtility.GetObjectFromXmlStringEx(State["ValidationErrors"], typeof(RuleApplicationValidationErrorCollection));
				}
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			// Validation errors are listed before the standard exception text. The
			// ValidationErrors getter is used here; when State has no "ValidationErrors" none are listed.
			RuleApplicationValidationErrorCollection errors = State.ContainsKey("ValidationErrors") ? ValidationErrors : null;
			// An empty collection adds nothing, so the output is then just the base text. With two
			// errors it is the header, two message lines, a blank line, then the base text.
			if (errors != null && errors.Count != 0)
			{
				sb.Append("\r\nSecurity error description:" + Environment.NewLine);
				foreach (RuleApplicationValidationError error in errors)
				{
					sb.Append(error.Message + Environment.NewLine);
				}
				sb.Append(Environment.NewLine);
			}
			sb.Append(base.ToString());
			return sb.ToString();
		}
	}
}
