/*
 * Repository exception for service communication failures, adding no State of its own.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace IxbeLix.Repository.Service
{
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class ServiceCommunicationException : RepositoryServiceException
	{
		internal ServiceCommunicationException(string message)
			: base(message)
		{
		}

		internal ServiceCommunicationException(string message, Exception inner)
			: base(message, inner)
		{
		}

		#region - Constructors -
		/// <summary>
		/// Restores the message and State through the base serialization constructor.
		/// </summary>
		protected ServiceCommunicationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion
	}
}
