/*
 * Reports a check-in of a def that is not checked out, passing the def ID and a built message to
 * CheckInException. For ID 42 the message reads "The Def with ID '42' cannot be checked in because
 * it is not checked out."
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the def is not checked out.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class NotCheckedOutException : CheckInException
	{
		internal NotCheckedOutException(int defId)
			: base(defId, CreateMessage(defId))
		{
		}

		#region - Constructors -
		protected NotCheckedOutException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		private static string CreateMessage(int defId)
		{
			return string.Format("The Def with ID '{0}' cannot be checked in because it is not checked out.", defId);
		}
		protected NotCheckedOutException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
