using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IxbeLix.Repository.RuleElements;


namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the data structure for a RuleGroup.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    [KnownType(typeof(IxbeLix.Security.RuleServiceGroup))]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleGroup : UniqueObject
    {
        #region fields

        bool _isActive;
		/// <summary>
		/// Starting with an empty string keeps GetHashCode from failing on a group built with the
		/// default constructor.
		/// </summary>
		string _name = "";
        
        #endregion

        #region constructors
        
        /// <summary>
		/// This initializes this class with no default values.
		/// </summary>
		public RuleGroup()
		{
            
		}

		/// <summary>
		/// This initializes this class with the given Id as the group ID.
		/// </summary>
		/// <param name="id">Id used as the group ID.</param>
		public RuleGroup(Identifier id)
			: base(id)
		{
		}

		/// <summary>
		/// This initializes this class with the given groupname as the group name.
		/// </summary>
		/// <param name="groupname">Group name to use.</param>
		public RuleGroup(string groupname)
		{
			Name = groupname;
		}

		/// <summary>
		/// This initializes this class with the given group information.
		/// </summary>
		/// <param name="groupname">Group name to use.</param>
		/// <param name="id">Id used as the group's ID.</param>
		public RuleGroup(string groupname, string id)
			: this(groupname)
		{
			// The Identifier constructor may throw InvalidIdentifierValueException when the string
			// is not an Int32 or a GUID.
			Id = new Identifier(id);
		}

		/// <summary>
		/// This initializes this class with the given groupname as the group name.
		/// </summary>
		/// <param name="groupname">Group name to use.</param>
		/// <param name="id">Id used as the group's ID.</param>
		public RuleGroup(string groupname, int id)
			: this(groupname)
		{
			Id = new Identifier(id);
		}

		#endregion

		#region properties
        
        /// <summary>
        /// This returns or sets the Name of this RuleGroup.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            { 
                _name = value; 
            }
        }

        /// <summary>
        /// This returns or sets whether this RuleGroup is active.
        /// </summary>
        [DataMember]
        public bool IsActive
        {
            get { return _isActive; }
            set { _isActive = value; }
        }

        #endregion

        public override int GetHashCode()
        {
            // The hash ignores letter case, so "Admin" and "admin" hash alike. It throws if Name
            // has been set to null.
            return Name.ToLower().GetHashCode();
        } 
    }
}
