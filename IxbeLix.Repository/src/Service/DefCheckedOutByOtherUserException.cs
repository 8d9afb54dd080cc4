/*
 * Builds the catalog exception for a def locked by another user. The message is the resource text
 * with the user name filled in. The name is also kept in State so that OtherUser can read it back
 * after serialization.
 */
using System;
using System.ComponentModel;
using System.Text;

using IxbeLix.Common.Resources;
using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	public class DefCheckedOutByOtherUserException : IxbeLixCatalogException
	{
		[EditorBrowsable(EditorBrowsableState.Never)]
		public DefCheckedOutByOtherUserException(Def def, string otherUser)
			: base(GetMessage(def, IxbeLixCatalogError.DefCheckedOutByOtherUser, otherUser), null, def, IxbeLixCatalogError.DefCheckedOutByOtherUser)
		{
			if (otherUser == null)
			{
				throw new ArgumentNullException(nameof(otherUser));
			}

			// The base constructor has already formatted the message before the null check above
			// runs. This key is the one OtherUser reads.
			State["__otherUser"] = otherUser;
		}

		#region - Constructors - Protected -

		protected DefCheckedOutByOtherUserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		#endregion

		#region - Properties - Public -

		public string OtherUser
		{
			get { return State["__otherUser"]; }
		}
		#endregion
		private static string outputMessage;

		/// <summary>
		/// Assigns the shared static field before returning it. The else branch yields text such as
		/// "ERROR: IxbeLixCatalogError.DefNotExist".
		/// </summary>
		private static string GetMessage(Def def, IxbeLixCatalogError error, string otherUser)
		{
			if (error == IxbeLixCatalogError.DefCheckedOutByOtherUser)
			{
				outputMessage = string.Format(ResourceLoader.GetString(ResourceStrings.IDS_CatalogExc_DefCheckedOutByOtherUser), otherUser);
			}
			else
			{
				outputMessage = "ERROR: " + (typeof(IxbeLixCatalogError)).Name + "." + error.ToString();
			}
			return outputMessage;
		}
	}
}
