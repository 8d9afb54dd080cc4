// Stand-in for the rule catalog server (see README): the groups and roles the in-memory store keeps
// beside its users.
using System;
using System.Collections.Generic;
using IxbeLix.Security;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogStore
	{
		public const string SystemAdminRoleName = "System Admin";
		public readonly List<StoredGroup> Groups = new List<StoredGroup>();
		private List<StoredRole> _roles;

		/// <summary>
		/// The roles. The first is System Admin, which holds every permission and the administrator
		/// the store was made with (its first user); it is made on first use, after that user.
		/// </summary>
		public List<StoredRole> Roles
		{
			get
			{
				if(_roles == null)
				{
					var admin = new StoredRole { Id = NextId(), Name = SystemAdminRoleName };
					foreach(RuleUserRolePermissions permission in Enum.GetValues(typeof(RuleUserRolePermissions)))
						admin.Permissions |= permission;
					admin.Users.Add(Users[0]);
					_roles = new List<StoredRole> { admin };
				}
				return _roles;
			}
		}

		public StoredGroup FindGroup(string name)
		{
			return Groups.Find(g => string.Equals(g.Name, name, StringComparison.OrdinalIgnoreCase));
		}

		public StoredRole FindRole(string name)
		{
			return Roles.Find(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	internal sealed class StoredGroup
	{
		public int Id;
		public string Name;
		public bool IsActive;
	}

	/// <summary>
	/// A role: its permissions, and the users and groups it is given to.
	/// </summary>
	internal sealed class StoredRole
	{
		public int Id;
		public string Name;
		public RuleUserRolePermissions Permissions;
		public readonly List<StoredUser> Users = new List<StoredUser>();
		public readonly List<StoredGroup> Groups = new List<StoredGroup>();
	}
}
