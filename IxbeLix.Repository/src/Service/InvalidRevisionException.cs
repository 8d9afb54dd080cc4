/*
 * Reports a missing revision of a named def, storing the def name and revision as strings in
 * State. Revision parses the text back, so 3 is stored as "3" and read as 3.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when a revision doesn't exist for the def.
	/// </summary>
	[Serializable]
	[Obfuscation(ApplyToMembers = true)]
	public class InvalidRevisionException : RepositoryServiceException
	{
		internal InvalidRevisionException(string defName, int revision)
			: base(CreateMessage(defName, revision))
		{
			State["DefName"] = defName;
			State["Revision"] = revision.ToString();
		}

		#region - Constructors -
		protected InvalidRevisionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
		#endregion

		#region - Properties -

		public string DefName
		{
			get { return State["DefName"]; }
		}

		public int Revision
		{
			get { return int.Parse(State["Revision"]); }
		}

		#endregion

		private static string CreateMessage(string defName, int revision)
		{
			// The revision fills the first placeholder and the def name the second: ("Rules", 3)
			// gives "The revision '3' doesn't exist for the def 'Rules'."
			return string.Format("The revision '{0}' doesn't exist for the def '{1}'.", revision, defName);
		}
	}
}
