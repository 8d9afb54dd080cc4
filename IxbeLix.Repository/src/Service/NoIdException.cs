/*
 * Reports an item that needs an ID but is set to NoValue. The item name fills the message ("Rule"
 * gives "'Rule' requires an ID but is set to NoValue.") and is kept in State for ItemName.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;

namespace IxbeLix.Repository.Service
{
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class NoIdException : RepositoryServiceException
	{
		internal NoIdException(string itemName)
			: base(string.Format("'{0}' requires an ID but is set to NoValue.", itemName))
		{
			State["ItemName"] = itemName;
		}

		#region - Properties -

		public string ItemName
		{
			get { return State["ItemName"]; }
		}

		#endregion

		protected NoIdException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		protected NoIdException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

	}
}
