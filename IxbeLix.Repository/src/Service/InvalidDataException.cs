using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the repository contains an invalid def.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class InvalidDataException : RepositoryServiceException
	{
		/// <summary>
		/// Constructors are internal, so only the service assembly raises this error.
		/// </summary>
		internal InvalidDataException(string message)
			: base(message)
		{
		}

		internal InvalidDataException(string message, Exception innerEx)
			: base(message, innerEx)
		{
		}

		protected InvalidDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
	}
}
