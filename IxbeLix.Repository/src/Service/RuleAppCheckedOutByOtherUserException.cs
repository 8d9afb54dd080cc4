using System;

using IxbeLix.Repository.Service.Data;

namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Represents the error when the user attempts to perform an operation involving a Rule Application that has been checked out by another user.
	/// <see cref="OtherUser"/> will hold the identity of the other user.
	/// </summary>
	public class RuleAppCheckedOutByOtherUserException : IxbeLixCatalogException
	{
		/// <summary>
		/// The message comes from the error code only and does not name the user. Use OtherUser to
		/// get it.
		/// </summary>
		public RuleAppCheckedOutByOtherUserException(Def def, string otherUser)
			: base(def, IxbeLixCatalogError.RuleAppCheckedOutByOtherUser)
		{
			// The check runs after the base constructor has already stored the def and error in
			// State.
			if (otherUser == null)
			{
				throw new ArgumentNullException(nameof(otherUser));
			}

			State["__otherUser"] = otherUser;
		}

		public string OtherUser
		{
			get { return State["__otherUser"]; }
		}

		#region - Constructors - Protected -

		protected RuleAppCheckedOutByOtherUserException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		#endregion
	}
}
