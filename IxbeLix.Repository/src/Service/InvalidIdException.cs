/*
 * Reports an ID that matches no active item, keeping the ID and item name in State so that the Id
 * and ItemName properties survive serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the id is invalid.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class InvalidIdException : RepositoryServiceException
	{
		/// <summary>
		/// Uses the default text: for example, id "7" and itemName "Rule" give "The 'Rule' with the
		/// ID '7' doesn't exist or it is inactive."
		/// </summary>
		internal InvalidIdException(string id, string itemName)
			: this(id, itemName, CreateMessage(id, itemName))
		{
		}

		/// <summary>
		/// Callers may pass their own message; the State entries are written the same way either
		/// way.
		/// </summary>
		internal InvalidIdException(string id, string itemName, string message)
			: base(message)
		{
			State["Id"] = id;
			State["ItemName"] = itemName;
		}

		#region - Constructors -
		protected InvalidIdException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region - Properties -

		public string Id
		{
			get { return State["Id"]; }
		}

		public string ItemName
		{
			get { return State["ItemName"]; }
		}

		#endregion
		private static string CreateMessage(string id, string itemName)
		{
			return string.Format("The '{0}' with the ID '{1}' doesn't exist or it is inactive.", itemName, id);
		}
		protected InvalidIdException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
