using System;
using System.Security.Permissions;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Service;

namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the information associated with a group that has access
	/// to the Rule Service.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleServiceGroup : RuleGroup
    {
        #region fields
        
        /// <summary>
        /// The password is kept in plain text in memory. EncryptedPassword is the form meant for
        /// storage.
        /// </summary>
        string _password = "";
        
        #endregion

        #region constructors

        /// <summary>
		/// This initializes this class with no default values.
		/// </summary>
		public RuleServiceGroup()
		{
		}

		/// <summary>
		/// This initializes this class with the given group information.
		/// </summary>
		/// <param name="username">Username of the group.</param>
		/// <param name="password">Password of the group.</param>
		/// <param name="id">Id used as the group's ID.</param>
		public RuleServiceGroup(string username, string password, int id)
			: base(username, id)
		{
            _password = password;
        }

		#endregion

		#region properties
        
        /// <summary>
        /// This returns or sets the password used for logging in with this group.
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
            // The getter encrypts on every read, and the setter decrypts on every write. XmlIgnore
            // on Password leaves this as the only password member that XML serialization writes.
            get { return CryptoUtil.Encrypt(_password); }
            set { _password = CryptoUtil.Decrypt(value); }
        }

	    #endregion
	}
}
