using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Reflection;
using IxbeLix.Runtime;

namespace IxbeLix.Security
{
    /// <summary>
    /// Returns the permission found for the requested rights and role. The out parameter reports
    /// where that permission came from.
    /// </summary>
    public delegate IxbeLix.Repository.SecurityPermission FindPermissionDelegate(RuleUserRolePermissions permissions, RuleUserRole role, out PermissionOrigin origin);

    public interface IUnique
    {
        [System.Runtime.Serialization.DataMemberAttribute()]
        [Obfuscation]
        Identifier Id { get; set; }
    }

    /// <summary>
    /// A set of rights to be assigned to a role.
    /// </summary>
    [Flags]
    [Serializable()]
    public enum RuleUserRolePermissions
    {
        /// <summary>
        /// Gets or sets when the user is allowed to add, remove, and change users and roles in the application.
        /// </summary>
        ManageUsersAndRoles = 1,
        /// <summary>
        /// Gets or sets whether the user is allowed to mark a rule application element or term library element dependency as inactive.
        /// </summary>
        MarkDefsInactive = 2,
        /// <summary>
        /// Gets or sets whether the user is allowed to remove a rule application element or term library element dependency from the catalog.
        /// </summary>
        RemoveDefs = 4,
        /// <summary>
        /// Gets or sets whether the user is allowed to change values ixbelix application elements or term library element dependencies.
        /// </summary>
        ModifyDefs = 8,
        /// <summary>
        /// Gets or sets whether the user is allowed to check-in or undo checkouts on items checked out to other users on the local PC.
        /// </summary>
        UndoAnyDefCheckout = 16,
        /// <summary>
        /// Gets or sets whether the user is allowed to access in-progress rule application elements on disk.
        /// </summary>
        FileSystemDefsAccess = 32,
        /// <summary>
        /// Gets or sets whether the user is allowed to add labels to rule application elements or term library element dependencies.
        /// </summary>
        LabelDefs = 64,
        /// <summary>
        /// Gets or sets whether the user is allowed to create and run test cases against rule applications.
        /// </summary>
        UseEngineService = 128,
        /// <summary>
        /// Gets or sets whether the user is allowed to change user permissions granted on rule application element or term library element dependencies.
        /// </summary>
        AdministerDefs = 256,
        /// <summary>
        /// Gets or sets whether the user is allowed to add new rule application elements or term library element dependencies.
        /// </summary>
        InsertDefs = 512,
        /// <summary>
        /// Gets or sets whether the user is allowed to check items out from the catalog.
        /// </summary>
        OpenDefs = 1024,
        /// <summary>
        /// Gets or sets whether the user is allowed to change the schema of rule applications.
        /// </summary>
        ModifyDefSchemas = 2048,
        /// <summary>
        /// This is the highest bit so far. A new right must take the next free power of two, 8192,
        /// because reusing or changing a value changes the meaning of combinations already stored.
        /// </summary>
        ModifySharedElements = 4096,
    }
}
