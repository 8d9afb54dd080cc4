/*
 * Reports a def that failed to save, identified by either its integer ID or its guid. The unused
 * identifier is stored as a sentinel: int.MinValue for the ID, or Guid.Empty for the guid. DefId
 * and DefGuid parse the stored strings back.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the <see cref="Def"/> is invalid.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class SaveException : RepositoryServiceException
	{
		internal SaveException(int defId, string message)
			:base(message)
		{
			State["DefId"] = defId.ToString();
			// Stored as text, so DefGuid returns Guid.Empty for ID-based saves.
			State["DefGuid"] = Guid.Empty.ToString();
		}

		internal SaveException(Guid defGuid, string message)
			: base(message)
		{
			State["DefId"] = int.MinValue.ToString();
			State["DefGuid"] = defGuid.ToString();
		}

		#region - Constructors -
		protected SaveException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region - Properties -

		public Guid DefGuid
		{
			get { return new Guid(State["DefGuid"]); }
		}

		public int DefId
		{
			get { return int.Parse(State["DefId"]); }
		}
		#endregion

		protected SaveException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
