using System;
using System.Security.Permissions;
using System.Runtime.Serialization;
using System.ComponentModel;
using IxbeLix.Repository.Service;
using System.Xml.Serialization;

namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the information associated with a user that has access
	/// to the Rule Service.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleServiceUser : RuleUser
    {
        #region fields

        /// <summary>
        /// OptionalField lets older serialized data without this field still deserialize, leaving
        /// the field null.
        /// </summary>
        [OptionalField]
        private string _identity;
        /// <summary>
        /// This has the same storage rule as RuleServiceGroup: plain text in memory, with
        /// EncryptedPassword as the form that XML serialization writes.
        /// </summary>
        string _password = "";
        
        #endregion

        #region constructors

        /// <summary>
		/// This initializes this class with no default values.
		/// </summary>
		public RuleServiceUser()
		{
		}

		/// <summary>
		/// This initializes this class with the given user information.
		/// </summary>
		/// <param name="username">Username of the user.</param>
		/// <param name="password">Password of the user.</param>
		/// <param name="id">Id used as the user's ID.</param>
		public RuleServiceUser(string username, string password, int id)
			: base(username, id)
		{
            _password = password;
        }

		#endregion

		#region properties
        
        /// <summary>
        /// This returns or sets the password used for logging in with this user.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        /// <summary>
        /// This returns or sets an encrypted version of the password.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string EncryptedPassword
        {
            get { return CryptoUtil.Encrypt(_password); }
            set { _password = CryptoUtil.Decrypt(value); }
        }

        /// <summary>
        /// This returns or sets the identity of this user.
        /// </summary>
        [XmlElement()]
        public string Identity
        {
            // The login Name is used until an identity is set explicitly. Setting null falls back
            // to Name again.
            get { return _identity ?? Name; }
            set { _identity = value; }
        }

	    #endregion
	}
}
