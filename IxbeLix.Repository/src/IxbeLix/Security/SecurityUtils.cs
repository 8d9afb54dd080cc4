using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Security
{
    /// <summary>
    /// This class provides miscellaneous utilities having to do with
    /// security checks and security checking.
    /// </summary>
    public class SecurityUtils
    {
        private static string SECURITY_MESSAGE = "You do not have permission to '{0}' on '{1}'.";
                
        /// <summary>
        /// This is an overloaded method to check for role's permission definitions. This 
        /// method check firstly if there are any definitions in the definition, then for roles.
        /// </summary>
        /// <param name="roles">Roles to check</param>
        /// <param name="permission">Permission to check for.</param>
        /// <param name="def">Rule application def instance</param>
        /// <returns>True if the role has permission or an error message if it doesn't.</returns>
        public static bool HasPermission(RuleUserRole[] roles, RuleUserRolePermissions permission, RuleRepositoryDefBase def)
        {
            return HasPermission(roles, permission, (RuleUserRolePermissions perm, RuleUserRole role, out PermissionOrigin origin) =>
            {
                // The lookup walks from def toward its ancestors for a node that defines this
                // permission for the role name.
                var defOfPermission = def.FindNodeHavingPermission(perm, role.Name);
                if (defOfPermission != null)
                {
                    // It counts as an override only when the defining node is the very def asked
                    // about, compared by reference.
                    origin = new PermissionOrigin(defOfPermission, defOfPermission == def);
                    return defOfPermission.SecurityPermissions.FindPermission(perm, role.Name);
                }
                // With no def-level entry, the role's own flags decide, and the origin is the role
                // so the caller can tell them apart.
                origin = new PermissionOrigin(role);
                return new SecurityPermission(perm, role.Name, role.HasPermission(perm));
            }, def != null);
        }

        /// <summary>
        /// This is an overloaded method to check for role's permission definitions. This 
        /// method check firstly if there are any definitions in the definition, then for roles.
        /// </summary>
        /// <param name="roles">Roles to check</param>
        /// <param name="permission">Permission to check for.</param>
        /// <param name="findPermission">Delegate to use to find permission</param>
        /// <returns>True if the role has permission or an error message if it doesn't.</returns>
        public static bool HasPermission(RuleUserRole[] roles, RuleUserRolePermissions permission, FindPermissionDelegate findPermission)
        {
            return HasPermission(roles, permission, findPermission, true);
        }

        /// <summary>
        /// This is an overloaded method to check for role's permission definitions. This 
        /// method check firstly if there are any definitions in the definition, then for roles.
        /// </summary>
        /// <param name="roles">Roles to check</param>
        /// <param name="permission">Permission to check for.</param>
        /// <param name="findPermission">Delegate to use to find permission</param>
        /// <param name="checkDef">Whether or not to check the def</param>
        /// <returns>True if the role has permission or an error message if it doesn't.</returns>
        public static bool HasPermission(RuleUserRole[] roles, RuleUserRolePermissions permission, FindPermissionDelegate findPermission, bool checkDef)
        {
            if (roles == null)
            {
                throw new ArgumentNullException("roles");
            }
            // An empty array is rejected because with no roles the composite would be 0 and a zero
            // permission would pass.
            if (roles.Length < 1)
            {
                throw new ArgumentException("Must pass at least one role to validate.");
            }
            if (findPermission == null)
            {
                throw new ArgumentNullException("findPermission");
            }
            bool hasPermission = false;
            SecurityPermission denyPermission = null;
            RuleUserRolePermissions compositeRolePermissions = 0;
            foreach (RuleUserRole role in roles)
            {
                if (checkDef)
                {
                    // The delegate fetches the permission from the current def and goes up the chain
                    // until it finds a match.
                    PermissionOrigin origin = null;

                    denyPermission = findPermission(permission, role, out origin);
                    // Only def- or schema-level answers take part here. A role-origin result is
                    // left to the composite check below.
                    if (!origin.FromRole)
                    {
                        if (!denyPermission.Allow)
                        {
                            // An explicit denial at def level for any one role denies the whole
                            // set, even if other roles allow it.
                            return false; // no role must be allowed to perform this action if ANY role does not have permission.
                        }
                        // Once any def-level allow is seen, the composite of role flags is never
                        // consulted.
                        hasPermission = true; // because at least one role has been verified: ...
                    }
                }
                compositeRolePermissions = compositeRolePermissions | role.Permissions; // ... or use the composite of all role permissions if no def security applies
            }
            if (!hasPermission)
            {
                // All requested bits must be present across the roles combined. With A from one
                // role and B from another, A|B passes.
                hasPermission = ((compositeRolePermissions & permission) == permission);
            }
            return hasPermission;
        }
        
        /// <summary>
        /// This method determines if the given roles have permission based
        /// on the permissions within the roles.
        /// </summary>
        /// <param name="roles">Roles to check.</param>
        /// <param name="permissions">Permissions to check for.</param>
        /// <returns>True if the roles have permission.</returns>
        public static bool HasPermission(RuleUserRole[] roles, RuleUserRolePermissions permissions)
        {
            // Roles are not null-checked here, and an empty array yields 0, so only an empty
            // permission mask passes.
            RuleUserRolePermissions permissionAvailable = 0;
            foreach (RuleUserRole role in roles)
            {
                permissionAvailable = permissionAvailable | role.Permissions;
            }
            return (((permissions & permissionAvailable) == permissions));
        }
        
        /// <summary>
        /// Check if the user has permissions for necessary set permissions
        /// </summary>
        /// <param name="permission">Immutable SaveDef or ModifyDef permission to check against</param>
        /// <param name="findPermission">Security delegate to check</param>
        /// <param name="userRoles">User roles to check security against</param>
        /// <param name="denialMessage">Out message to display if permission to save a def is denied</param>
        /// <returns>True if the user roles have the permission, false if they do not</returns>
        public static bool CheckSchemaForPermissions(RuleUserRolePermissions permission,
            FindPermissionDelegate findPermission, RuleUserRole[] userRoles, out string denialMessage)
        {
            if (findPermission == null)
            {
                throw new ArgumentNullException("findPermission");
            }
            if (userRoles == null)
            {
                throw new ArgumentNullException("userRoles");
            }
            denialMessage = string.Empty;
            // Denials of ModifyDefs and AdministerDefs return false with an empty message, leaving
            // wording to the caller.
            bool updateJustDef = permission != RuleUserRolePermissions.ModifyDefs && permission != RuleUserRolePermissions.AdministerDefs;

            bool hasPermission = HasPermission(userRoles, permission, findPermission);
            if (!hasPermission && updateJustDef)
            {
                denialMessage = string.Format(SECURITY_MESSAGE, Enum.GetName(typeof(RuleUserRolePermissions), permission), 
                    "Rule application schema");
            }
            return hasPermission;
        }

        /// <summary>
        /// Checks RSDef API RuleUserRolePermissions permissions and returns whether the given user roles
        /// have the specified permission for the RuleRepositoryDef; sets a denial message if they do not.
        /// </summary>
        /// <param name="permission">Permission to check.</param>
        /// <param name="def">RuleRepositoryDef that creates the requirement for the permission.</param>
        /// <param name="userRoles">User roles to check security against.</param>
        /// <param name="denialMessage">Out message to display if permission is denied.</param>
        /// <exception cref="RuleRepositoryException">Thrown if the user roles or the RuleRepositoryDef parameter is null.</exception>
        public static bool CheckForPermissions(RuleUserRolePermissions permission, RuleRepositoryDefBase def, 
            RuleUserRole[] userRoles, out string denialMessage)
        {
            denialMessage = string.Empty;
            if (userRoles == null)
            {
                throw new RuleRepositoryException("User roles cannot be null when checking permissions");
            }
            if (def == null)
            {
                throw new RuleRepositoryException("Rule cannot be null when checking permissions");
            }
            // RemoveDefs on anything but the application def first gets the ruleset-based check.
            bool overrideImmutableSaveDef = permission == RuleUserRolePermissions.RemoveDefs && !(def is RuleApplicationDef);
            bool isRuleSetRootDef;
            if (overrideImmutableSaveDef && CheckEntityBasedRSPermissions(permission, def, userRoles, out denialMessage, out isRuleSetRootDef))
            {
                // The out value carries the permission result, not whether the def was a root. The
                // method's own bool only says the def was handled.
                return isRuleSetRootDef;
            }
            bool hasPermission = def.HasPermission(userRoles, permission, overrideImmutableSaveDef);

            if (hasPermission)
            {
                return hasPermission;
            }

            string schemaName;
            // For a removal, the message names the parent, since the def is being taken out of it.
            if (def.Parent != null && permission == RuleUserRolePermissions.RemoveDefs)
            {
                schemaName = def.Parent.Name;
            }
            else
            {
                schemaName = def.Name;
            }
            denialMessage = string.Format(SECURITY_MESSAGE, Enum.GetName(typeof(RuleUserRolePermissions), permission), schemaName);
            return hasPermission;
        }

        /// <summary>
        /// Checks whether an external RSDef API user has permissions to access or modify a RuleSetDef or related object.
        /// </summary>
        /// <param name="permission">Permissions to check.</param>
        /// <param name="def">Rule def to look up.</param>
        /// <param name="userRoles">Array of roles to check permissions against.</param>
        /// <param name="denialMessage">Output message containing which permission was denied.</param>
        /// <param name="hasPermission">Output of whether the user has permission to access/modify the def.</param>
        /// <returns><b>True</b> if the def was handled by this check.</returns>
        private static bool CheckEntityBasedRSPermissions(RuleUserRolePermissions permission, RuleRepositoryDefBase def, RuleUserRole[] userRoles, out string denialMessage, out bool hasPermission)
        {
            //Used for RuleSet RuleValues and RuleActions (Assignments, LetRules, Rule/Ruleset Calls).
            hasPermission = false;
            denialMessage = string.Empty;
            // This covers rulesets, rule elements, and ruleset roots whose parent is an entity.
            // Other defs fall back to def.HasPermission.
            if ((def is RuleSetDef || def.GetType().IsSubclassOf(typeof(RuleElementDef))  ||
                (def is RuleSetRootDef && def.Parent is EntityDef)))
            {
                RuleRepositoryDefBase rseo;
                if (def is RuleSetDef)
                {
                    rseo = def;
                }
                else
                {
                    rseo = def.Parent;
                    // The search climbs to the nearest enclosing RuleSetDef. A null result means
                    // the def sits outside any ruleset.
                    while (rseo != null && !(rseo is RuleSetDef))
                    {
                        rseo = rseo.Parent;
                    }
                }
                if (rseo != null) // def is or is inside a ruleset
                {
                    bool hasChildPermission = rseo.HasPermission(userRoles, permission, true);
                    if (!hasChildPermission)
                    {
                        denialMessage = string.Format(SECURITY_MESSAGE, Enum.GetName(typeof(RuleUserRolePermissions), permission), def.Name);
                    }
                    hasPermission = hasChildPermission;
                    return true;
                }
                else // def is not inside a ruleset
                {
                    // Outside a ruleset the check is handled and granted without consulting roles.
                    hasPermission = true;
                    return true;
                }
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// This class serves as a base for describing objects that have
    /// unique IDs.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    [XmlType(Namespace = IxbeLix.Repository.RuleSerializationUtility.NS)]
    public abstract class UniqueObject : IUnique
    {
        private Identifier _id;

        public UniqueObject()
        {
            // A new object starts with Identifier.NoValue rather than a default struct value.
            _id = Identifier.NoValue;
        }

        /// <summary>
        /// Initializes this class with unique object.
        /// </summary>
        /// <param name="id">ID of the unique object</param>
        public UniqueObject(Identifier id)
        {
            Id = id;
        }

        /// <summary>
        /// Returns the unique object's id <see cref="Identifier"/>.
        /// </summary>
        [DataMember]
        public Identifier Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
    }
}
