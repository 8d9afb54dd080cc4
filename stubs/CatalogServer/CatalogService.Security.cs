// Stand-in for the rule catalog server (see README): users, groups and roles, the users and groups
// each role is given to, role permissions, and the check of a rule application against the
// requesting user's permissions.
using System;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Requests;
using IxbeLix.Repository.Service.Responses;
using IxbeLix.Security;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private StoredUser FindUser(Identifier id)
		{
			StoredUser user = _store.Users.Find(u => u.Id == id.ToInt32());
			if(user == null)
				throw new InvalidIdException(id.ToString(), "User");
			return user;
		}

		private StoredGroup FindGroup(Identifier id)
		{
			StoredGroup group = _store.Groups.Find(g => g.Id == id.ToInt32());
			if(group == null)
				throw new InvalidIdException(id.ToString(), "Group");
			return group;
		}

		private StoredRole FindRole(Identifier id)
		{
			StoredRole role = _store.Roles.Find(r => r.Id == id.ToInt32());
			if(role == null)
				throw new InvalidIdException(id.ToString(), "Role");
			return role;
		}

		private static RuleUser ToRuleUser(StoredUser user)
		{
			return user == null ? null : new RuleUser(user.Name, user.Id) { IsActive = user.IsActive, EmailAddress = user.EmailAddress };
		}

		private static RuleGroup ToRuleGroup(StoredGroup group)
		{
			return group == null ? null : new RuleGroup(group.Name, group.Id) { IsActive = group.IsActive };
		}

		private static RuleUserRole ToRuleUserRole(StoredRole role)
		{
			return role == null ? null : new RuleUserRole(role.Name, role.Id.ToString()) { Permissions = role.Permissions };
		}

		/// <summary>
		/// The roles given to the user. Users belong to no group here: group membership comes from a
		/// directory, which the stand-in has not, so a user's roles are those given to the user.
		/// </summary>
		private RuleUserRole[] RolesOf(StoredUser user)
		{
			return _store.Roles.Where(r => r.Users.Contains(user)).Select(ToRuleUserRole).ToArray();
		}

		public RuleUserResponse AddUser(AddUserRequest request)
		{
			return Serve(request, _ =>
			{
				if(_store.FindUser(request.Username) != null)
					throw new DuplicateNameException("User", request.Username);

				var user = new StoredUser { Id = _store.NextId(), Name = request.Username, Password = request.Password, IsActive = true };
				_store.Users.Add(user);
				return new RuleUserResponse(ToRuleUser(user));
			});
		}

		/// <summary>
		/// Changes the user's name, e-mail address and whether it is active; names and addresses
		/// stay unique.
		/// </summary>
		public BooleanResponse UpdateUser(UpdateUserRequest request)
		{
			return Serve(request, _ =>
			{
				StoredUser user = FindUser(request.User.Id);
				StoredUser other = _store.FindUser(request.User.Name);
				if(other != null && other != user)
					throw new DuplicateNameException("User", request.User.Name);
				string email = request.User.EmailAddress;
				if(email != null && _store.Users.Exists(u => u != user && string.Equals(u.EmailAddress, email, StringComparison.OrdinalIgnoreCase)))
					throw new DuplicateEmailAddressException(email);

				user.Name = request.User.Name;
				user.IsActive = request.User.IsActive;
				user.EmailAddress = email;
				return new BooleanResponse(true);
			});
		}

		/// <summary>
		/// A user who holds a role or has checked something in stays, and the answer is false.
		/// </summary>
		public BooleanResponse RemoveUser(RemoveUserRequest request)
		{
			return Serve(request, _ =>
			{
				StoredUser user = FindUser(request.UserId);
				bool checkedIn = _store.RuleApps.Values.Any(app => app.Revisions.Any(r => string.Equals(r.Checkin.Username, user.Name, StringComparison.OrdinalIgnoreCase)));
				if(checkedIn || _store.Roles.Exists(r => r.Users.Contains(user)))
					return new BooleanResponse(false);

				_store.Users.Remove(user);
				return new BooleanResponse(true);
			});
		}

		public BooleanResponse SetUserPassword(SetUserPasswordRequest request)
		{
			return Serve(request, _ =>
			{
				FindUser(request.UserId).Password = request.Password;
				return new BooleanResponse(true);
			});
		}

		public RuleUsersResponse GetAllUsers(GetAllUsersRequest request)
		{
			return Serve(request, _ => new RuleUsersResponse(_store.Users.Where(u => u.IsActive || request.IncludeInactive).Select(ToRuleUser).ToArray()));
		}

		public RuleUserResponse GetUserByEmail(GetUserByEmailRequest request)
		{
			return Serve(request, _ => new RuleUserResponse(ToRuleUser(_store.Users.Find(u => string.Equals(u.EmailAddress, request.EmailAddress, StringComparison.OrdinalIgnoreCase)))));
		}

		public RuleGroupResponse AddGroup(AddGroupRequest request)
		{
			return Serve(request, _ =>
			{
				if(_store.FindGroup(request.Groupname) != null)
					throw new DuplicateNameException("Group", request.Groupname);

				var group = new StoredGroup { Id = _store.NextId(), Name = request.Groupname, IsActive = true };
				_store.Groups.Add(group);
				return new RuleGroupResponse(ToRuleGroup(group));
			});
		}

		public BooleanResponse UpdateGroup(UpdateGroupRequest request)
		{
			return Serve(request, _ =>
			{
				StoredGroup group = FindGroup(request.Group.Id);
				StoredGroup other = _store.FindGroup(request.Group.Name);
				if(other != null && other != group)
					throw new DuplicateNameException("Group", request.Group.Name);

				group.Name = request.Group.Name;
				group.IsActive = request.Group.IsActive;
				return new BooleanResponse(true);
			});
		}

		/// <summary>
		/// A group that holds a role stays, and the answer is false.
		/// </summary>
		public BooleanResponse RemoveGroup(RemoveGroupRequest request)
		{
			return Serve(request, _ =>
			{
				StoredGroup group = FindGroup(request.GroupId);
				if(_store.Roles.Exists(r => r.Groups.Contains(group)))
					return new BooleanResponse(false);

				_store.Groups.Remove(group);
				return new BooleanResponse(true);
			});
		}

		public RuleGroupsResponse GetAllGroups(GetAllGroupsRequest request)
		{
			return Serve(request, _ => new RuleGroupsResponse(_store.Groups.Where(g => g.IsActive || request.IncludeInactive).Select(ToRuleGroup).ToArray()));
		}

		public RuleGroupResponse GetGroupByName(GetGroupByNameRequest request)
		{
			return Serve(request, _ => new RuleGroupResponse(ToRuleGroup(_store.FindGroup(request.Groupname))));
		}

		public RuleUserRoleResponse AddRole(AddRoleRequest request)
		{
			return Serve(request, _ =>
			{
				if(_store.FindRole(request.RoleName) != null)
					throw new DuplicateNameException("Role", request.RoleName);

				var role = new StoredRole { Id = _store.NextId(), Name = request.RoleName };
				_store.Roles.Add(role);
				return new RuleUserRoleResponse(ToRuleUserRole(role));
			});
		}

		/// <summary>
		/// Changes the role's name and permissions.
		/// </summary>
		public BooleanResponse UpdateRole(UpdateRoleRequest request)
		{
			return Serve(request, _ =>
			{
				StoredRole role = FindRole(request.Role.Id);
				StoredRole other = _store.FindRole(request.Role.Name);
				if(other != null && other != role)
					throw new DuplicateNameException("Role", request.Role.Name);

				role.Name = request.Role.Name;
				role.Permissions = request.Role.Permissions;
				return new BooleanResponse(true);
			});
		}

		/// <summary>
		/// A role given to users or groups stays, and the answer is false.
		/// </summary>
		public BooleanResponse RemoveRole(RemoveRoleRequest request)
		{
			return Serve(request, _ =>
			{
				StoredRole role = FindRole(request.RoleId);
				if(role.Users.Count > 0 || role.Groups.Count > 0)
					return new BooleanResponse(false);

				_store.Roles.Remove(role);
				return new BooleanResponse(true);
			});
		}

		public RuleUserRolesResponse GetAllRoles(GetAllRolesRequest request)
		{
			return Serve(request, _ => new RuleUserRolesResponse(_store.Roles.Select(ToRuleUserRole).ToArray()));
		}

		public RuleUserRoleResponse GetRoleByName(GetRoleByNameRequest request)
		{
			return Serve(request, _ => new RuleUserRoleResponse(ToRuleUserRole(_store.FindRole(request.RoleName))));
		}

		public BooleanResponse AddUserToRole(AddUserToRoleRequest request)
		{
			return Serve(request, _ =>
			{
				StoredUser user = FindUser(request.UserId);
				StoredRole role = FindRole(request.RoleId);
				if(!role.Users.Contains(user))
					role.Users.Add(user);
				return new BooleanResponse(true);
			});
		}

		public BooleanResponse RemoveUserFromRole(RemoveUserFromRoleRequest request)
		{
			return Serve(request, _ => new BooleanResponse(FindRole(request.RoleId).Users.Remove(FindUser(request.UserId))));
		}

		public BooleanResponse AddGroupToRole(AddGroupToRoleRequest request)
		{
			return Serve(request, _ =>
			{
				StoredGroup group = FindGroup(request.GroupId);
				StoredRole role = FindRole(request.RoleId);
				if(!role.Groups.Contains(group))
					role.Groups.Add(group);
				return new BooleanResponse(true);
			});
		}

		public BooleanResponse RemoveGroupFromRole(RemoveGroupFromRoleRequest request)
		{
			return Serve(request, _ => new BooleanResponse(FindRole(request.RoleId).Groups.Remove(FindGroup(request.GroupId))));
		}

		public RuleUserRolesResponse GetRolesForUser(GetRolesForUserRequest request)
		{
			return Serve(request, _ => new RuleUserRolesResponse(RolesOf(FindUser(request.UserId))));
		}

		public RuleUserRolesResponse GetExplicitRolesForUser(GetRolesForUserRequest request)
		{
			return Serve(request, _ => new RuleUserRolesResponse(RolesOf(FindUser(request.UserId))));
		}

		public RuleGroupRolesResponse GetRolesForGroup(GetRolesForGroupRequest request)
		{
			return Serve(request, _ =>
			{
				StoredGroup group = FindGroup(request.GroupId);
				return new RuleGroupRolesResponse(_store.Roles.Where(r => r.Groups.Contains(group))
					.Select(r => new RuleGroupRole(r.Name, r.Id.ToString()) { Permissions = r.Permissions }).ToArray());
			});
		}

		/// <summary>
		/// Whether the user's roles together hold every permission asked for.
		/// </summary>
		public BooleanResponse DoesUserHavePermissions(DoesUserHavePermissionsRequest request)
		{
			return Serve(request, _ => new BooleanResponse(SecurityUtils.HasPermission(RolesOf(FindUser(request.UserId)), request.Permissions)));
		}

		/// <summary>
		/// Checks each def the catalog manages in the rule application against the requesting user's
		/// roles (and the def's own permissions): a def the catalog holds needs ModifyDefs, a new one
		/// InsertDefs. Each def refused is an error.
		/// </summary>
		public ValidationErrorsResponse ValidatePermissions(ValidatePermissionsRequest request)
		{
			return Serve(request, user =>
			{
				RuleApplicationDef ruleApp = request.RuleApp;
				RuleUserRole[] roles = RolesOf(user);
				StoredRuleApp app;
				_store.RuleApps.TryGetValue(ruleApp.Guid, out app);
				var errors = new RuleApplicationValidationErrorCollection();
				ruleApp.VisitDefs(def =>
				{
					if(def != ruleApp && !RuleRepositoryDefBase.IsCatalogManagedDef(def))
						return;

					bool known = app != null && app.Defs.ContainsKey(def.Guid);
					string message;
					if(!SecurityUtils.CheckForPermissions(known ? RuleUserRolePermissions.ModifyDefs : RuleUserRolePermissions.InsertDefs, def, roles, out message))
						errors.Add(new RuleApplicationValidationError { SourceDefGuid = def.Guid, AuthoringElementTypeName = def.AuthoringElementTypeName, SourceDefPath = def.Name, Message = message });
				});
				return new ValidationErrorsResponse(errors);
			});
		}
	}
}
