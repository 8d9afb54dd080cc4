using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the data structure for a RuleUserRole.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleUserRole : UniqueObject, IComparable
    {
        #region fields

        private string _name;
        private RuleUserRolePermissions _permissions;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes this class with no default values.
        /// </summary>
        public RuleUserRole()
        {
        }

        /// <summary>
        /// Initializes this class with the given name.
        /// </summary>
        /// <param name="name">Name of this RuleUserRole.</param>
        public RuleUserRole(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This initializes this class with the given role information.
        /// </summary>
        /// <param name="name">Name of the RuleUserRole.</param>
        /// <param name="id">Id used as the RuleUserRoles's ID.</param>
        public RuleUserRole(string name, string id)
            : this(name)
        {
            Id = new Identifier(id);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns or sets the name of this RuleUserRole.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Returns or sets the permissions of this RuleUserRole.
        /// </summary>
        [DataMember]
        public RuleUserRolePermissions Permissions
        {
            get { return _permissions; }
            set { _permissions = value; }
        }

        #endregion

        #region methods
        
        ///<summary>
        /// Set a permission for this RuleUserRole.
        ///</summary>
        public void SetPermission(RuleUserRolePermissions permission, bool value)
        {
            if (value)
            {
                Permissions = Permissions | permission;
            }
            else
            {
                if (HasPermission(permission))
                {
                    // AND with the complement clears only the given flags and never sets any.
                    Permissions = Permissions & ~permission;
                }
            }
        }

        ///<summary>
        /// Check if this RuleUserRole holds a permission
        ///</summary>
        public bool HasPermission(RuleUserRolePermissions permission)
        {
            // This is true if any of the given flags is held. A combined mask does not require
            // every flag.
            return (Permissions & permission) != 0;
        }
        
        #endregion

        #region IComparable Members

        /// <summary>
        /// Compare this object to another object by name
        /// </summary>
        /// <returns>
        /// The result of comparing this role's name with the other role's name.
        /// </returns>
        public int CompareTo(Object obj)
        {
            if (obj != null && obj is RuleUserRole)
            {
                RuleUserRole role = obj as RuleUserRole;
                // The comparison uses the current culture, and a null Name on this role throws.
                return (this.Name.CompareTo(role.Name));
            }
            else
            {
                throw new System.ArgumentException("Object is not a RuleUserRole");
            }
        }

        #endregion
    }
}
