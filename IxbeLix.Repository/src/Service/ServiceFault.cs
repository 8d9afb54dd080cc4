using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace IxbeLix.Common.Exceptions
{
	/// <summary>
	/// Detail of the faults the catalog service returns. It carries the serialized exception so
	/// the client can raise the same exception, with its inner exceptions and state, again.
	/// </summary>
	[DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ServiceFault
	{
		[DataMember]
		public string ExceptionTypeName;

		[DataMember]
		public string Message;

		[DataMember]
		public byte[] SerializedException;

		public ServiceFault(Exception exception)
		{
			ExceptionTypeName = exception.GetType().FullName;
			Message = exception.Message;
			// An exception that cannot be serialized travels by its message alone.
			try
			{
				using (var stream = new MemoryStream())
				{
					new BinaryFormatter().Serialize(stream, exception);
					SerializedException = stream.ToArray();
				}
			}
			catch (SerializationException)
			{
				SerializedException = null;
			}
		}

		/// <summary>
		/// Recreates the exception the service raised; where it cannot be read back, a
		/// RuleException with the fault's message takes its place.
		/// </summary>
		public Exception CreateException()
		{
			if (SerializedException != null)
			{
				try
				{
					using (var stream = new MemoryStream(SerializedException))
					{
						return (Exception)new BinaryFormatter().Deserialize(stream);
					}
				}
				catch (SerializationException ex)
				{
					return new RuleException(Message, ex);
				}
			}
			return new RuleException(Message);
		}
	}
}
