using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace IxbeLix.Security
{
	/// <summary>
	/// This class represents the data structure for a RuleGroupRole.
	/// </summary>
	[Serializable]
    [DataContract(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
	public class RuleGroupRole : UniqueObject, IComparable
    {
        #region fields

        private string _name;
        private RuleUserRolePermissions _permissions;

        #endregion

        #region constructors

        /// <summary>
        /// Initializes this class with no default values.
        /// </summary>
        public RuleGroupRole()
        {
        }

        /// <summary>
        /// Initializes this class with the given name.
        /// </summary>
        /// <param name="name">Name of this RuleGroupRole.</param>
        public RuleGroupRole(string name)
        {
            Name = name;
        }

        /// <summary>
        /// This initializes this class with the given role information.
        /// </summary>
        /// <param name="name">Name of the RuleGroupRole.</param>
        /// <param name="id">Id used as the RuleGroupRoles's ID.</param>
        public RuleGroupRole(string name, string id)
            : this(name)
        {
            Id = new Identifier(id);
        }

        #endregion

        #region properties

        /// <summary>
        /// Returns or sets the name of this RuleGroupRole.
        /// </summary>
        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Returns or sets the permissions of this RuleGroupRole.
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
        /// Set a permission for this RuleGroupRole.
        ///</summary>
        public void SetPermission(RuleUserRolePermissions permission, bool value)
        {
            if (value)
            {
                // OR adds the flags and is harmless if they are already set.
                Permissions = Permissions | permission;
            }
            else
            {
                // Only clear when at least one of the given flags is held.
                // Clearing a flag that is not set leaves it off.
                if (HasPermission(permission))
                {
                    // AND with the complement clears the set bits and leaves the unset ones
                    // unset.
                    Permissions = Permissions & ~permission;
                }
            }
        }

        ///<summary>
        /// Check if this RuleGroupRole holds a permission
        ///</summary>
        public bool HasPermission(RuleUserRolePermissions permission)
        {
            // This is true if any one of the given flags is held, not all of them. Asking for A|B
            // when only A is held returns true.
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
            if (obj != null && obj is RuleGroupRole)
            {
                RuleGroupRole role = obj as RuleGroupRole;
                // Names are compared with the current culture, and a null Name on this role throws
                // NullReferenceException.
                return (this.Name.CompareTo(role.Name));
            }
            else
            {
                // Null and other types are rejected rather than being sorted first or last.
                throw new System.ArgumentException("Object is not a RuleGroupRole");
            }
        }

        #endregion
    }
}
