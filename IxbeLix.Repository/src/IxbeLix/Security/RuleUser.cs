using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the data structure for a user.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    [KnownType(typeof(IxbeLix.Security.RuleServiceUser))]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleUser : UniqueObject
    {
        #region fields

        private string _emailAddress;

        #endregion

        /// <summary>
        /// This returns or sets the Name used for logging in with this RuleUser.
        /// </summary>
        [DataMember(Order = 2)]
        public string Name { get; set; } = "";

        #region constructors

        /// <summary>
		/// This initializes this class with no default values.
		/// </summary>
		public RuleUser()
		{
            
		}

		/// <summary>
		/// This initializes this class with the given Id as the user ID.
		/// </summary>
		/// <param name="id">Id used as the user ID.</param>
		public RuleUser(Identifier id)
			: base(id)
		{
		}

		/// <summary>
		/// This initializes this class with the given username as the user name.
		/// </summary>
		/// <param name="username">Username to use.</param>
		public RuleUser(string username)
		{
			Name = username;
		}

		/// <summary>
		/// This initializes this class with the given user information.
		/// </summary>
		/// <param name="username">Username to use.</param>
		/// <param name="id">Id used as the user's ID.</param>
		public RuleUser(string username, string id)
			: this(username)
		{
			Id = new Identifier(id);
		}

		/// <summary>
		/// This initializes this class with the given username as the user name.
		/// </summary>
		/// <param name="username">Username to use.</param>
		/// <param name="id">Id used as the user's ID.</param>
		public RuleUser(string username, int id)
			: this(username)
		{
			Id = new Identifier(id);
		}

		#endregion

		#region properties
        
        /// <summary>
        /// This returns or sets whether this RuleUser is active.
        /// </summary>
        [DataMember(Order = 1)]
        public bool IsActive { get; set; }

        /// <summary>
        /// This returns or sets the email address used to log in with this RuleUser.
        /// </summary>
        [DataMember(Order = 3)]
        public string EmailAddress
        {
            get { return _emailAddress; }
            // A blank or whitespace address is stored as null and others are trimmed, so "  "
            // becomes null and " a@b " becomes "a@b".
            set { _emailAddress = string.IsNullOrWhiteSpace(value) ? null : value.Trim(); }
        }

        #endregion

        public override int GetHashCode()
        {
            // The hash ignores case, matching RuleGroup. It throws if Name has been set to null.
            return Name.ToLower().GetHashCode();
        } 
    }
}
