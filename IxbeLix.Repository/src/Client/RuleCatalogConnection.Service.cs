using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.SchemaOperations;
using IxbeLix.Repository.UDFs;
using IxbeLix.Security;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Client {
	/// <summary>
	/// Represents a connection to a RuleCatalog.
	/// </summary>
	public partial class RuleCatalogConnection : IRuleCatalogConnection {
		
		private readonly Uri _catalogserviceuri;
		/// <summary>
		/// Public and mutable; the copy constructor reads it to carry the sender over to the new
		/// connection.
		/// </summary>
		public string _senderuser;
		
		private readonly RepositoryServiceClientAggExecStats _serviceaggExecStats;
		
		/// <summary>
		/// Gets the object containing the stats of the RuleOperationContract methods invoked on the service.
		/// </summary>
		public RepositoryServiceClientAggExecStats AggExecStats {
			get { return _serviceaggExecStats; }
		}

		/// <summary>
		/// Gets the service execution stats responsible for the last service operation invoked (not read) on the service side
		/// </summary>
		/// <remarks>
		/// To retrieve the ServiceAggExecStats via WCF, the client and server roundtrip (service operation + service agg exec stats).
		/// Since we want to read the stats on the client side via ServiceAggExecStats, we lose the stats on the service side.
		/// This type of operations will introduce statistics which doesn't really represent what the operations actually costs (since it doesn't include ServiceAggExecStats roundtrip + service execution).
		/// </remarks>
		public RepositoryServiceServerAggExecStats ServiceAggExecStats {
			// Each read is a service round trip, so it replaces the server stats of the previous
			// operation.
			get { return _proxy.GetLastServiceStats(User); }
		}
		
		private TimeSpan _serviceConntimeOut;
		
		/// <summary>
		/// Gets the connection Timeout
		/// </summary>
		public TimeSpan Timeout {
			get { return _serviceConntimeOut; }
			set { SetConnTimeout(value); }
		}
		
		/// <summary>
		/// Gets the user associated with this RuleCatalogConnection instance.
		/// </summary>
		public RuleServiceUser User {
			get {
				// Depends on the proxy; reading it before the proxy exists throws
				// NullReferenceException.
				return _proxy.ServiceUser; 
			}
		}

		/// <summary>
		/// Gets the service uri.
		/// </summary>
		public string ServiceUri {
			get {
				return _catalogserviceuri.AbsoluteUri;
			}
		}
		
		/// <summary>
		/// Gets a flag indicating whether or not this RuleCatalogConnection instance is using 
		/// Windows authentication for security purposes.
		/// </summary>
		public bool UseIntegratedSecurity {
			get {
				return AuthenticationType == RuleCatalogAuthenticationType.SingleSignOn;
			}
		}

		/// <summary>
		/// Gets the authentication type used for the current connection.
		/// 
		/// </summary>
		public RuleCatalogAuthenticationType AuthenticationType { get; private set;}
		
		#region Security API Support

		/// <summary>
		/// Gets a value indicating if a username exists.
		/// </summary>
		/// <param name="username">The username.</param>
		/// <returns>
		///   <c>true</c> if the username exists; otherwise, <c>false</c>.
		/// </returns>
		public bool DoesUserNameExist(string username) {
			// Any non-null user counts as existing; the proxy is expected to return null when the
			// name is unknown.
			return _proxy.GetUserByName(username) != null;
		}

		/// <summary>
		/// Gets the RuleUser object with the given username.
		/// </summary>
		/// <param name="username">The username.</param>
		/// <returns>The user.</returns>
		public RuleUser GetUserByName(string username) {
			RuleUser results = _proxy.GetUserByName(username);
			if(results == null) {
				throw new RuleRepositoryException("User does not exist: " + username);
			}

			return results;
		}

		/// <summary>
		/// Gets the RuleUser object with the given email address.
		/// </summary>
		/// <param name="emailAddress">The email address.</param>
		/// <returns>The user.</returns>
		public RuleUser GetUserByEmail(string emailAddress) {
			if (string.IsNullOrWhiteSpace(emailAddress)) {
				throw new ArgumentException("Value cannot be null or whitespace.", "emailAddress");
			}

			RuleUser results = _proxy.GetUserByEmail(emailAddress);
			if (results == null) {
				throw new RuleRepositoryException("User does not exist with email: " + emailAddress);
			}

			return results;
		}

		/// <summary>
		/// Gets all of the current users in the security system.
		/// </summary>
		/// <param name="includeInactive">if set to <c>true</c> include disabled users.</param>
		/// <returns>The array of users.</returns>
		public RuleUser[] GetUsers(bool includeInactive) {
			return _proxy.GetAllUsers(includeInactive);
		}

		/// <summary>
		/// Gets all of the Groups in the security system.
		/// </summary>
		/// <param name="includeInactive">if set to <c>true</c> [include inactive].</param>
		/// <returns>The groups.</returns>
		public RuleGroup[] GetGroups(bool includeInactive) {
			return _proxy.GetAllGroups(includeInactive);
		}

		/// <summary>
		/// Sets the password for the user identified by <paramref name="userId"/>.
		/// </summary>
		/// <param name="userId">The user id.</param>
		/// <param name="password">The password.</param>
		public void SetUserPassword(int userId, string password) {
			// Whitespace-only passwords are rejected too, but reported as ArgumentNullException.
			if(string.IsNullOrWhiteSpace(password)) {
				throw new ArgumentNullException("password");
			}

			_proxy.SetUserPassword(new Identifier(userId), password);
		}

		/// <summary>
		/// Sets the password for the given user.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="password">The password.</param>
		public void SetUserPassword(RuleUser user, string password) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			SetUserPassword(user.Id.ToInt32(), password);
		}

		/// <summary>
		/// Gets the roles that belong to the user with the given user id.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>The roles for the user.</returns>
		public RuleUserRole[] GetRolesForUser(RuleUser user) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			return _proxy.GetRolesForUser(user.Id);
		}

		/// <summary>
		/// Gets the roles that belong explicitly to the user with the given user id. (Does not include rules that the user acquires
		/// through group membership.)
		/// </summary>
		/// <param name="user">The user.</param>
		/// <returns>The roles for the user.</returns>
		public RuleUserRole[] GetExplicitRolesForUser(RuleUser user) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			return _proxy.GetExplicitRolesForUser(user.Id);
		}

		/// <summary>
		/// Gets the roles that belong to the group with the given group id.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <returns>The roles for the group.</returns>
		public RuleGroupRole[] GetRolesForGroup(RuleGroup group) {
			if(group == null) {
				throw new ArgumentNullException("group");
			}

			return _proxy.GetRolesForGroup(group.Id);
		}

		/// <summary>
		/// Gets the roles available in the RuleCatalog
		/// </summary>
		/// <returns>The roles.</returns>
		public RuleUserRole[] GetRoles() {
			return _proxy.GetAllRoles(User);
		}

		/// <summary>
		/// Gets the permissions for the 'role' provided
		/// </summary>
		/// <param name="role">The role.</param>
		/// <returns>The permissions for the role.</returns>
		public RuleUserRolePermissions[] GetPermissionsForRole(RuleUserRole role) {
			if(role == null) {
				throw new ArgumentNullException("role");
			}

			// Includes every enum value that shares at least one bit with the role. A composite or
			// zero-valued enum member is counted by overlap, not by full match.
			var results = new List<RuleUserRolePermissions>();

			foreach(RuleUserRolePermissions permission in GetPermissions()) {
				if((role.Permissions & permission) != 0) {
					results.Add(permission);
				}
			}

			return results.ToArray();
		}

		/// <summary>
		/// Gets the roles that have a specific permission
		/// </summary>
		/// <param name="permission">The permission</param>
		/// <returns>The roles which have the specified permission.</returns>
		public RuleUserRole[] GetRolesForPermission(RuleUserRolePermissions permission) {
			var results = new List<RuleUserRole>();

			foreach (RuleUserRole role in GetRoles()) {
				// A partial overlap counts: a role holding any bit of a combined permission is
				// returned.
				if ((role.Permissions & permission) != 0) {
					results.Add(role);
				}
			}

			return results.ToArray();
		}
		
		/// <summary>
		/// Gets all of the permissions supported by the RuleCatalog.
		/// </summary>
		/// <returns>A RuleUserRolePermissions array of all valid permissions.</returns>
		public RuleUserRolePermissions[] GetPermissions() {
			var permissionStrings = new List<string>();
			List<RuleUserRolePermissions> results;

			// The names are sorted alphabetically, so the result is ordered by name and not by
			// numeric value. Aliases share a value and so appear more than once.
			foreach(string s in Enum.GetNames(typeof(RuleUserRolePermissions))) {
				permissionStrings.Add(s);
			}

			permissionStrings.Sort();

			results = new List<RuleUserRolePermissions>();
			for(int i = 0; i < permissionStrings.Count; i++) {
				results.Add((RuleUserRolePermissions)Enum.Parse(typeof(RuleUserRolePermissions), permissionStrings[i]));
			}

			return results.ToArray();
		}

		/// <summary>
		/// Determines whether the user with user ID = <paramref name="userId"/> has the specified permissions.
		/// </summary>
		/// <returns>true if user has all of the specified permissions, otherwise false.</returns>
		public bool DoesUserHavePermissions(int userId, RuleUserRolePermissions[] permissions) {
			RuleUserRolePermissions bitwiseCombinedPermission;

			if(permissions == null) {
				throw new ArgumentNullException("permissions");
			}

			// combine the permissions into one value
			bitwiseCombinedPermission = 0;
			foreach(RuleUserRolePermissions p in permissions) {
				bitwiseCombinedPermission = bitwiseCombinedPermission | p;
			}

			return _proxy.DoesUserHavePermissions(new Identifier(userId), bitwiseCombinedPermission);
		}

		/// <summary>
		/// Determines whether the specified user has the specified permissions.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="permissions">The permissions.</param>
		/// <returns>true if user has all of the specified permissions, otherwise false.</returns>
		public bool DoesUserHavePermissions(RuleUser user, RuleUserRolePermissions[] permissions) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			return DoesUserHavePermissions(user.Id.ToInt32(), permissions);
		}

		/// <summary>
		/// Gets an instance of <see cref="RuleUserRole"/> that has a name equal to <paramref name="name"/>,
		/// or null if there is no such RuleUserRole.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns>The RuleUserRole or null if it doesn't exist.</returns>
		public RuleUserRole GetRoleByName(string name) {
			if (string.IsNullOrWhiteSpace(name)) {
				throw new ArgumentNullException("name");
			}

			return _proxy.GetRoleByName(name);
		}

		/// <summary>
		/// Updates the role.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// RoleHasAssociations+mdash;the role could not be updated or deleted because users or groups have its old name,
		/// and therefore would not be associated with it.
		/// DefaultRolesMayNotBeUpdated+mdash;you may not update the System Admin role.
		/// ProviderNotValid+mdash;the provider referred to by the role does not exist.
		/// ErrorOccurredOnService+mdash;some other unspecified error has occurred on the catalog service.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void UpdateRole(RuleUserRole role) {
			if(role == null) {
				throw new ArgumentNullException("role");
			}

			_proxy.UpdateRole(role);
		}

		/// <summary>
		/// Adds a user to the RuleCatalog's Users table.
		/// </summary>
		/// <param name="username">The username.</param>
		/// <param name="password">The password.</param>
		/// <returns>The <see cref="RuleUser"/> that was added.</returns>
		public RuleUser AddUser(string username, string password) {
			if (string.IsNullOrWhiteSpace(username)) {
				throw new ArgumentNullException("username");
			}

			return _proxy.AddUser(username, password);
		}

		/// <summary>
		/// Associate a RuleUser with a RuleRole. If the association already exists, does nothing.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="role">The role.</param>
		public void AddUserToRole(RuleUser user, RuleUserRole role) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			if(role == null) {
				throw new ArgumentNullException("role");
			}

			_proxy.AddUserToRole(user.Id, role.Id);
		}


		/// <summary>
		/// Removes a user from a role.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <param name="role">The role.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// UserCannotBeRemoved+mdash;this user was specified as a system role administrator (i.e. belongs
		/// to the System Admin role), and therefore cannot be removed.
		/// ProviderNotValid+mdash;the provider referred to by this user does not exist.
		/// ErrorOccurredOnService+mdash;some other unspecified error has occurred on the catalog service.</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void RemoveUserFromRole(RuleUser user, RuleUserRole role) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			if(role == null) {
				throw new ArgumentNullException("role");
			}

			_proxy.RemoveUserFromRole(user.Id, role.Id);
		}

		/// <summary>
		/// Removes a group from a role.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="role">The role.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// GroupCannotBeRemoved+mdash;this group was specified as a system role administrator (i.e. belongs
		/// to the System Admin role), and therefore cannot be removed.
		/// ProviderNotValid+mdash;the provider referred to by this group does not exist.
		/// ErrorOccurredOnService+mdash;some other unspecified error has occurred on the catalog service.</exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void RemoveGroupFromRole(RuleGroup group, RuleGroupRole role) {
			if(group == null) {
				throw new ArgumentNullException("group");
			}

			if(role == null) {
				throw new ArgumentNullException("role");
			}

			_proxy.RemoveGroupFromRole(group.Id, role.Id);
		}

		/// <summary>
		/// Adds some permissions to a RuleUserRole.
		/// </summary>
		/// <param name="permissions">The permissions.</param>
		/// <param name="role">The role.</param>
		public void AddPermissionsToRole(RuleUserRolePermissions[] permissions, RuleUserRole role) {
			if(permissions == null) {
				throw new ArgumentNullException("permissions");
			}

			foreach(RuleUserRolePermissions permission in permissions) {
				// The role object passed in is changed in place before the update is sent, so it
				// keeps the new bits even if UpdateRole throws.
				role.Permissions |= permission;
			}
			
			UpdateRole(role);
		}

		/// <summary>
		/// Adds some permissions to an array of RuleUserRole objects.
		/// </summary>
		/// <param name="roles">The roles.</param>
		/// <param name="permission">The permission.</param>
		public void AddRolesToPermission(RuleUserRole[] roles, RuleUserRolePermissions permission) {
			if (roles == null) {
				throw new ArgumentNullException("roles");
			}

			// Each role is updated in its own call, so a failure part way through leaves the
			// earlier roles updated.
			foreach (RuleUserRole role in roles) {
				role.Permissions |= permission;
				UpdateRole(role);
			}
		}

		/// <summary>
		/// Removes some permissions from a RuleUserRole.
		/// </summary>
		/// <param name="permissions">The permissions.</param>
		/// <param name="role">The role.</param>
		public void RemovePermissionsFromRole(RuleUserRolePermissions[] permissions, RuleUserRole role) {
			if(permissions == null) {
				throw new ArgumentNullException("permissions");
			}

			foreach(RuleUserRolePermissions permission in permissions) {
				// Clears exactly these bits and leaves the role's other permissions unchanged.
				role.Permissions = (role.Permissions & ~permission);
			}
			
			UpdateRole(role);
		}

		/// <summary>
		/// Removes some permissions from an array of RuleUserRoles.
		/// </summary>
		/// <param name="roles">The roles.</param>
		/// <param name="permission">The permission.</param>
		public void RemoveRolesFromPermission(RuleUserRole[] roles, RuleUserRolePermissions permission) {
			if (roles == null) {
				throw new ArgumentNullException("roles");
			}

			foreach (RuleUserRole role in roles) {
				role.Permissions = (role.Permissions & ~permission);
				UpdateRole(role);
			}
		}

		/// <summary>
		/// Adds a new role to the RuleCatalog
		/// </summary>
		/// <param name="roleName">The role name.</param>
		/// <returns>The role.</returns>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// DefaultRolesMayNotBeUpdated+mdash;the roleName you have chosen is in use as a system rolename.
		/// RoleMayNotContainUsers+mdash;cannot create a RuleUserRole with users in it; only user groups are supported.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public RuleUserRole AddRole(string roleName) {
			if(string.IsNullOrWhiteSpace(roleName)) {
				throw new ArgumentNullException("roleName");
			}

			return _proxy.AddRole(roleName);
		}

		/// <summary>
		/// Removes a role from the role catalog.
		/// </summary>
		/// <param name="role">The role.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// RoleNotEmpty+mdash;the RuleUserRole could not be deleted if there were one or more groups
		/// or users in it.
		/// ProviderNotValid+mdash;the provider referred to by the role does not exist.
		/// DefaultRolesMayNotBeUpdated+mdash;you may not remove the System Admin role.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void RemoveRole(RuleUserRole role) {
			if(role == null) {
				throw new ArgumentNullException("role");
			}

			// A false return from the service becomes an exception, so callers never receive a
			// silent failure.
			if(_proxy.RemoveRole(new Identifier(role.Id.ToInt32())) == false) {
				throw new RuleRepositoryException("Could not remove role. Probable cause: References exist to users.");
			}
		}

		/// <summary>
		/// Updates a user in the system. NOTE: this method will not update the user's roles parameter.
		/// To do that, use <see cref="RuleCatalogConnection.AddUserToRole"/> and <see cref="RuleCatalogConnection.RemoveUserFromRole"/>.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// UserHasAssociations+mdash;a user with the supplied Id does not exist.
		/// ProviderNotValid+mdash;the provider referred to by this user does not exist.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void UpdateUser(RuleUser user) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			_proxy.UpdateUser(user);
		}

		/// <summary>
		/// Updates the group information for a particular group in the system. NOTE: this method will not update the group's user
		/// parameter. To do that, use <see cref="AddUserToRole"/> and <see cref="RemoveUserFromRole"/>
		/// </summary>
		/// <param name="group">The group.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// GroupHasAssociations+mdash;a group with the supplied Id does not exist.
		/// ProviderNotValid+mdash;the provider referred to by this group does not exist.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void UpdateGroup(RuleGroup group) {
			if(group == null) {
				throw new ArgumentNullException("group");
			}

			_proxy.UpdateGroup(group);
		}

		/// <summary>
		/// Indicates whether or not the authentication provider configured for the target RuleCatalog supports password setting.
		/// </summary>
		/// <returns></returns>
		public bool DoesProviderSupportSetPassword() {
			return ((AuthenticationProviderProperties)this._proxy.GetProviderProperties(ProviderType.Authentication)).SupportsPasswordSetting;
		}

		/// <summary>
		/// Removes an existing group from the system.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// GroupNotEmpty+mdash;the group still has users in it. Remove the users from the group before
		/// removing the group.
		/// ProviderNotValid+mdash;the provider referred to by this group does not exist.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void RemoveGroup(RuleGroup group) {
			if(group == null) {
				throw new ArgumentNullException("group");
			}

			if(_proxy.RemoveGroup(new Identifier(group.Id.ToInt32())) == false) {
				throw new RuleRepositoryException("Could not remove group. Probable cause: Is associated with at least one checkin or role.");
			}
		}

		/// <summary>
		/// Removes an existing user in the system.
		/// </summary>
		/// <param name="user">The user.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void RemoveUser(RuleUser user) {
			if(user == null) {
				throw new ArgumentNullException("user");
			}

			if(_proxy.RemoveUser(new Identifier(user.Id.ToInt32())) == false) {
				throw new RuleRepositoryException("Could not remove user. Probable cause: Is associated with at least one checkin or role.");
			}
		}
		
		/// <summary>
		/// Validates permissions for all given SchemaElements in the given rule application.
		/// Returns a dictionary containing the current user's owner/editor/viewer permissions
		/// for each schema element.
		/// </summary>
		public RuleApplicationValidationErrorCollection ValidatePermissions(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			return _proxy.ValidatePermissions(ruleAppDef);
		}

		/// <summary>
		/// Reads the configuration parameter with the given name.
		/// </summary>
		public string GetConfigParam(string paramName) {
			if(string.IsNullOrWhiteSpace(paramName)) {
				throw new ArgumentNullException("paramName");
			}

			return _proxy.GetConfigParam(paramName);
		}
		
		private RuleUserRole[] _userRoles;

		/// <summary>
		/// Gets the user roles for the connected user. Each user can have one or more roles.
		/// Each role specifies a set of RuleUserRolePermissions.
		/// </summary>
		public RuleUserRole[] Roles {
			// Fetched once and cached for the life of the connection; later role changes on the
			// server are not seen.
			get { return _userRoles ?? (_userRoles = GetRolesForUser(User)); }
		}

		/// <summary>
		/// Tests to see if the connected user has permission to perform an action on the given RuleRepositoryDefBase.
		/// </summary>
		/// <param name="permission"></param>
		/// <param name="def"></param>
		/// <returns></returns>
		public bool HasPermission(RuleUserRolePermissions permission, RuleRepositoryDefBase def) {
			if(def == null) { throw new ArgumentNullException("def"); }

			// Checked before Roles is read, because Roles would otherwise call GetRolesForUser
			// with a null user and throw ArgumentNullException.
			if(User != null)
				return SecurityUtils.HasPermission(Roles, permission, def);
			else
				throw new RuleRepositoryException("User context is not available.");
		}

		/// <summary>
		/// Tests to see if the connected user has the given permission.
		/// </summary>
		/// <param name="permission"></param>
		/// <returns></returns>
		public bool HasPermission(RuleUserRolePermissions permission) {
			if(User != null)
				return SecurityUtils.HasPermission(Roles, permission);
			else
				throw new RuleRepositoryException("User context is not available.");
		}
		
		private readonly ICatalogProxy _proxy;
		private readonly bool? _backgroundCompileEnabled;
		private readonly bool _backgroundCompileConfigured;
		private readonly Guid _ruleSessionId;

		/// <summary>
		/// Stores the value and, once the proxy exists, applies it to the next service operations.
		/// </summary>
		private void SetConnTimeout(TimeSpan connTimeout) {
			_serviceConntimeOut = connTimeout;
			if (_proxy != null) {
				_proxy.OperationTimeout = _serviceConntimeOut;
			}
		}

		/// <summary>
		/// Gets information about this Rule Catalog
		/// </summary>
		/// <returns>Catalog information including license info.</returns>
		public CatalogInfo GetCatalogInformation() {
			CatalogInfo info = _proxy.GetCatalogInformation();
			// The catalog info gets the client's own service URI.
			info.Uri = this.ServiceUri;

			return info;
		}

		/// <summary>
		/// Updates the catalog.
		/// </summary>
		/// <param name="updateCatalogInformation">The update catalog information.</param>
		/// <returns>The updated <see cref="CatalogInfo" />.</returns>
		public CatalogInfo UpdateCatalogInformation(UpdateCatalogInformation updateCatalogInformation){
			return _proxy.UpdateCatalogInformation(updateCatalogInformation);
		}

		/// <summary>
		/// Adds a new user group.
		/// </summary>
		public RuleGroup AddGroup(string groupName) {
			if (string.IsNullOrWhiteSpace(groupName)) {
				throw new ArgumentNullException("groupName");
			}

			return _proxy.AddGroup(groupName);
		}

		/// <summary>
		/// Adds a group to a role.
		/// </summary>
		/// <param name="group">The group.</param>
		/// <param name="role">The role.</param>
		/// <exception cref="RepositoryServiceException">RepositoryServiceFaultType.SafetyFuse+mdash;the service declined to process the request after an internal check had failed on the server.
		/// This usually indicates a bug, or some time spent processing this operation exceeded a limit. You may wish to contact customer support.
		/// GroupIsRoleAdmin+mdash;the role that the group should be added to is the System Admin role, and therefore
		/// groups may not be added to it.
		/// ProviderNotValid+mdash;the provider referred to by this group or role does not exist.
		/// ErrorOccurredOnService+mdash;some other unspecified error has occurred on the catalog service.
		/// </exception>
		/// <exception cref="RepositoryServiceException">RepositoryServiceException</exception>
		public void AddGroupToRole(RuleGroup group, RuleUserRole role) {
			if(group == null) {
				throw new ArgumentNullException("group");
			}

			if(role == null) {
				throw new ArgumentNullException("role");
			}

			_proxy.AddGroupToRole(group.Id, role.Id);
		}


		/// <summary>
		/// Gets an instance of <see cref="RuleGroup"/> that has a name equal to <paramref name="groupname"/>,
		/// or null if there is no such RuleGroup.
		/// </summary>
		public RuleGroup GetGroupByName(string groupname) {
			if (string.IsNullOrWhiteSpace(groupname)) {
				throw new ArgumentNullException("groupname");
			}

			RuleGroup results = _proxy.GetGroupByName(groupname);
			if(results == null) {
				throw new RuleRepositoryException("Group does not exist: " + groupname);
			}

			return results;
		}
		
		/// <summary>
		/// Pings the RuleCatalog. Use for testing the round-trip connection time.
		/// </summary>
		public void Ping() {
			_proxy.Ping();
		}
		
		#endregion
		
		#region Definition Handling API Support
		/// <summary>
		/// Creates the rule application. The rule application must exist on disk.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be added to the catalog.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null. Check-in comments to associate with this addition.</param>
		public RuleApplicationDef CreateRuleApplication(RuleApplicationDef ruleAppDef, string comments) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(comments == null) {
				// Null comments become empty, since the service expects a non-null comment.
				comments = "";
			}

			return CreateRuleApp(ruleAppDef, comments, true);
		}

		/// <summary>
		/// Creates the rule application. The rule application must exist on disk.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be added to the catalog.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null. Check-in comments to associate with this addition.</param>
		/// <param name="shareExistingDefs">Indicates whether to share definitions based on the given behavior when adding the rule application.</param>
		/// <returns>The created RuleApplicationDef.</returns>
		public RuleApplicationDef CreateRuleApplication(RuleApplicationDef ruleAppDef, string comments, DefSharingBehavior shareExistingDefs) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(comments == null) {
				comments = "";
			}
			
			// Only DefSharingBehavior.Share turns sharing on; any other value is sent as false.
			return CreateRuleApp(ruleAppDef, comments, shareExistingDefs == DefSharingBehavior.Share);
		}

		/// <summary>
		/// Promotes an in-memory <see cref="RuleApplicationDef"/> object to a revision of an existing <see cref="RuleApplicationDef"/>
		/// in the RuleCatalog. The <see cref="Guid"/> of the <see cref="RuleApplicationDef"/> parameter must already exist in the
		/// RuleCatalog.
		/// </summary>
		/// <param name="ruleAppDef">The RuleApplicationDef to promote.</param>
		/// <param name="comments">The comments.</param>
		/// <returns>RuleApplicationDef.</returns>
		public RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleAppDef, string comments) {
			return PromoteRuleApplication(ruleAppDef, "", comments);
		}

		/// <summary>
		/// Promotes an in-memory <see cref="RuleApplicationDef"/> object to a revision of an existing <see cref="RuleApplicationDef"/>
		/// in the RuleCatalog. The <see cref="Guid"/> of the <see cref="RuleApplicationDef"/> parameter must already exist in the
		/// RuleCatalog.
		/// </summary>
		/// <param name="ruleAppDef">The RuleApplicationDef to promote.</param>
		/// <param name="description">A user-provided description for the revision.</param>
		/// <param name="comments">The comments.</param>
		/// <returns>RuleApplicationDef.</returns>
		public RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleAppDef, string description, string comments) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(comments == null) {
				comments = "";
			}

			try {
				// DefXml.None is the starting value; the lambda overwrites it with the service
				// reply.
				DefXml appXml = DefXml.None;
				TrackEvent(EventType.OtherServerCalls, _ => { RuleAppMetadata metadata = RuleAppMetadata.Create(ruleAppDef);
				                             	appXml = _proxy.PromoteRuleApp(Def.FromDefBase(ruleAppDef), description, comments, metadata); });

				RuleApplicationDef ruleapp = null;
				try {
					ruleapp = DefXml.ToDef<RuleApplicationDef>(appXml);
				}
				catch(RuleAppUpgraderException upgraderIssue) {
					Global.Log.LogWarning(this, upgraderIssue.Message + Environment.NewLine + Utility.StringArrayToNewlineDelimitedString(upgraderIssue.UpgraderWarnings));
					ruleapp = upgraderIssue.UpgradedRuleApp;
					if(upgraderIssue.Essential) { throw; }
				}

				return ruleapp;
			}
			finally {
				LogEvents("PromoteRuleApplication");
			}
		}

		/// <summary>
		/// Overwrites a revision of a <see cref="RuleApplicationDef"/> with a different <see cref="RuleApplicationDef"/>.
		/// The <see cref="Guid"/> of the <c>newRuleApp</c> parameter must match the targetted RuleAppDef guid as given by <c>targetRuleAppGuid</c>
		/// after overwrite.
		/// Note - The current revision and the future latest will not be the same if the checkin parameter false.
		/// </summary>
		/// <param name="targetRuleAppGuid">The GUID of the RuleApplicationDef containing the targetted revision.</param>
		/// <param name="newRuleAppDef">A RuleApplicationDef to replace the targetted revision with. The GUID must match the <c>targetRuleAppGuid</c> parameter.</param>
		/// <param name="checkin">If <c>true</c>, the targetted revision will be checked in after being overwritten.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null. Check-in comments to associate with this revision. If <c>checkin</c> is <c>false</c> this parameter will be ignored and no check in comments will be applied.</param>
		/// <returns>The overwritten RuleApplicationDef.</returns>
		public RuleApplicationDef OverwriteRuleApplication(Guid targetRuleAppGuid, RuleApplicationDef newRuleAppDef, bool checkin, string comments) {
			DefXml appXml;
			if(newRuleAppDef == null) {
				throw new ArgumentNullException("newRuleAppDef");
			}

			if(comments == null) {
				comments = "";
			}

			// The empty guid is rejected here instead of being sent to the service.
			if(targetRuleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "targetRuleAppGuid");
			}


			try {
				RuleAppMetadata metadata = RuleAppMetadata.Create(newRuleAppDef);
				appXml = DefXml.None;
				
				// Only the guid and metadata are sent, not the def XML of newRuleAppDef.
				TrackEvent(EventType.OtherServerCalls, _ => appXml = _proxy.OverwriteRuleApp(targetRuleAppGuid, checkin, comments, metadata));

				RuleApplicationDef ruleapp = ToRuleapp(appXml);

				// The returned app and its whole tree are marked CheckedIn, whatever checkin was.
				ruleapp.SchemaCatalogState = CatalogState.CheckedIn;
				RuleRepositoryDefBase.SetRecursiveCatalogState(ruleapp, CatalogState.CheckedIn);
				return ruleapp;
			}
				finally {
				LogEvents("OverwriteRuleApplication");
			}
		}
		
		/// <summary>
		/// Saves the specified rule app to the catalog, without updating any catalog
		/// metadata about checkins and checkouts. If the rule app guid does not exist in the catalog, then
		/// an exception will be thrown. Saves a rule application to the RuleCatalog without checking it in.
		/// You can subsequently check it in individually via <see cref="RuleApplicationDef.Checkin"/>.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to save.</param>
		public RuleApplicationDef Save(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			IDictionary<Guid, Guid> reGuids;

			return Save(ruleAppDef, out reGuids, false);
		}

		/// <summary>
		/// Checks in the specified rule app. The rule app must be part of a check out set with the specified comments.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to checkin.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null.</param>
		/// <returns></returns>
		public RuleApplicationDef Checkin(RuleApplicationDef ruleAppDef, string comments) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(comments == null) {
				comments = "";
			}

			IDictionary<Guid, Guid> reGuids;

			return Checkin(ruleAppDef, comments, out reGuids);
		}
		
		/// <summary>
		/// Checks out this RuleApplicationDef. The check out may be recursive, meaning
		/// that all elements in the rule application tree will be checked out.
		/// The ruleAppDef must have a valid Guid and currently exist in the RuleCatalog.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to checkout.</param>
		/// <param name="recursive">if set to <c>true</c> recursively check out all child objects as well.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null.</param>
		public void CheckoutRuleApplication(RuleApplicationDef ruleAppDef, bool recursive, string comments) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(comments == null) {
				comments = "";
			}

			try {
				Def app = Def.FromDefBase(ruleAppDef);
				var defRefs = new List<Def>();
				if(recursive) {
					RuleApplicationDefInfo defsForApp = null;
					
					TrackEvent(EventType.GetDefs, obj => defsForApp = _proxy.GetDefsForRuleApp(app));
					
					// For each def the server lists for the app, use the local copy; the schema
					// has no local item, so a schema reference is built from the app's SchemaGuid
					// and revision.
					foreach(DefInfo def in defsForApp.Defs) {
						RuleRepositoryDefBase rrdb = ruleAppDef.LookupItem(def.Key.Guid);
						if(rrdb == null && ruleAppDef.SchemaGuid == def.Key.Guid) {
							defRefs.Add(Def.CreateForRuleApplicationSchema(ruleAppDef.SchemaGuid, ruleAppDef.SchemaRevision));
						}
						else if(rrdb != null) {
							defRefs.Add(Def.FromDefBase(rrdb));
						}
					}
				}
				else {
					defRefs.Add(app);
				}

				// Replaces defRefs with the server's reply, which carries the new revisions.
				TrackEvent(EventType.OtherServerCalls, _ => defRefs = _proxy.Checkout(comments, app, defRefs, CheckoutType.DefChange));

				Def.UpdateRevisionsIxbeLixApp(ruleAppDef, defRefs, false);
				if(recursive) {
					ruleAppDef.SchemaCatalogState = CatalogState.CheckedOut;
					RuleRepositoryDefBase.SetRecursiveCatalogState(ruleAppDef, CatalogState.CheckedOut);
					// Recursive checkout resets the original content code here; a non-recursive
					// one does not.
					ruleAppDef.SetOriginalContentCode();
				}
				else {
					ruleAppDef.CatalogState = CatalogState.CheckedOut;
				}
			}
			finally {
				LogEvents("CheckoutRuleApplication");
			}
		}

		/// <summary>
		/// Checks out this RuleApplicationDef and attempt to checkout its schema as well.
		/// </summary>
		public void CheckoutRuleApplicationAndSchema(RuleApplicationDef ruleAppDef, string comment) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			try {
				var defRefs = new List<Def> { Def.FromDefBase(ruleAppDef), Def.FromRuleAppSchema(ruleAppDef) };
				// The helper resolves each reference against the app; the schema is matched
				// through SchemaGuid because LookupItem does not find it.
				Checkout(ruleAppDef, defRefs, comment);
				ruleAppDef.SchemaCatalogState = CatalogState.CheckedOut;
			}
			finally {
				LogEvents("CheckoutRuleApplicationAndSchema");
			}
		}
		
		/// <summary>
		/// Checks out a def in the given rule app. The rule app itself will not be checked out, only the def.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <param name="def">The def.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null.</param>
		public void CheckoutDef(RuleApplicationDef ruleAppDef, RuleRepositoryDefBase def, string comments) {
			if (ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(def == null) {
				throw new ArgumentNullException("def");
			}

			if(comments == null) {
				comments = "";
			}

			try {
				var newDefRefs = new List<Def> { Def.FromDefBase(def) };
				Checkout(ruleAppDef, newDefRefs, comments);

				if(def is RuleApplicationDef) {
					def.CatalogState = CatalogState.CheckedOut;
				}
				else {
					RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.CheckedOut);
				}
			}
			finally {
				LogEvents("CheckoutDef");
			}
		}

		/// <summary>
		/// Checks out a collection of defs in the given rule app. The rule app itself will not be checked out, only the defs.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <param name="defs">The def.</param>
		/// <param name="comments">Required parameter. Can be empty string, not null.</param>
		public void CheckoutDefs(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defs, string comments) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(defs == null) {
				throw new ArgumentNullException("defs");
			}

			if(comments == null) {
				comments = "";
			}

			if(defs.Count < 1) {
				throw new ArgumentException("Pass at least one def to be checked out.");
			}

			try {
				List<Def> newDefRefs = Def.FromDefList(new List<RuleRepositoryDefBase>(defs));
				Checkout(ruleAppDef, newDefRefs, comments);
			}
			finally {
				LogEvents("CheckoutDefs");
			}
		}
		
		/// <summary>
		/// Undoes a rule application check out.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		public RuleApplicationDef UndoRuleAppCheckout(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}
			// allowAnyUser false: only the user's own checkout is undone.
			return UndoRuleAppCheckout(Def.FromDefBase(ruleAppDef), false);
		}

		/// <summary>
		/// Undoes a rule application check out.
		/// </summary>
		/// <param name="app">The Def of the ruleapp to be reverted.</param>
		/// <param name="allowAnyUser">Indicates if any user has the right to undo the checkout.</param>
		public RuleApplicationDef UndoRuleAppCheckout(Def app, bool allowAnyUser) {
			try {
				DefXml rolledBackRuleappXml = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => rolledBackRuleappXml = _proxy.UndoRuleAppCheckout(app, allowAnyUser));
				
				// DefXml.None from the service means nothing was rolled back, and callers get
				// null. If the proxy returns a null DefXml, Equals throws NullReferenceException.
				if(rolledBackRuleappXml.Equals(DefXml.None)) {
					return null;
				}

				RuleApplicationDef ruleapp = ToRuleapp(rolledBackRuleappXml);
				ruleapp.SchemaCatalogState = CatalogState.CheckedIn;
				RuleRepositoryDefBase.SetRecursiveCatalogState(ruleapp, CatalogState.CheckedIn);
				return ruleapp;
			}
			finally {
				LogEvents("UndoRuleAppCheckOut");
			}
		}

		/// <summary>
		/// Undoes a check out of ruleapp schema, which is simply a RuleApplicationDef.
		/// </summary>
		/// <param name="ruleAppDef">The rule app to be processed.</param>
		/// <param name="allowAnyUser">Indicates whether any user has the right to undo the check out.</param>
		/// <returns></returns>
		public RuleApplicationDef UndoRuleAppSchemaCheckout(RuleApplicationDef ruleAppDef, bool allowAnyUser) {
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }

			List<Def> defs = new List<Def>(1) { Def.FromRuleAppSchema(ruleAppDef) };
			Def app = Def.FromDefBase(ruleAppDef);
			// The list only holds the schema reference, so this throws only if the schema
			// reference equals the app reference.
			if(defs.Contains(app)) { throw new ArgumentException("You must use UndoRuleAppCheckOut() to undo check out of ruleapp."); }

			try {
				DefXml xml = DefXml.None;
				
				TrackEvent(EventType.OtherServerCalls, _ => xml = _proxy.UndoDefCheckouts(app, ruleAppDef, defs, allowAnyUser));
				
				RuleApplicationDef revertedApp = ToRuleapp(xml);

				revertedApp.SchemaCatalogState = CatalogState.CheckedIn;
				// the guids for schema and schema implicit elements remains unchanged
				// so, no need to explicitly update the guids for schema and it's child elements

				AddClientOnlyDefs(ruleAppDef, revertedApp, new List<Guid>());

				return revertedApp;
			}
			finally {
				LogEvents("UndoRuleAppSchemaCheckout");
			}
		}

		/// <summary>
		/// Iterates through the rule app, and undoes all check outs.
		/// </summary>
		public RuleApplicationDef UndoDefCheckout(RuleApplicationDef ruleAppDef, RuleRepositoryDefBase def, bool allowAnyUser) {
			if(def == null) {
				throw new ArgumentNullException("def");
			}

			// Uses the given def as the only entry; ruleAppDef is null-checked by the callee.
			var defs = new List<RuleRepositoryDefBase>(0) { def };
			return UndoDefCheckouts(ruleAppDef, defs, allowAnyUser);
		}

		/// <summary>
		/// Iterates through the rule app, and undoes all check outs.
		/// </summary>
		public RuleApplicationDef UndoDefCheckouts(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defs, bool allowAnyUser) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(defs == null) {
				throw new ArgumentNullException("defs");
			}

			// An empty set is rejected with InvalidOperationException, unlike CheckoutDefs, which
			// throws ArgumentException.
			if(defs.Count < 1) {
				throw new InvalidOperationException("Pass at least one def to revert.");
			}

			List<Def> defRefs = Def.FromDefList(new List<RuleRepositoryDefBase>(defs));
			Def app = Def.FromDefBase(ruleAppDef);
			if(defRefs.Contains(app)) {
				throw new ArgumentException("You must use UndoRuleAppCheckOut() to undo check out of ruleapp.");
			}

			try {
				DefXml xml = DefXml.None;
				
				TrackEvent(EventType.OtherServerCalls, _ => xml = _proxy.UndoDefCheckouts(app, ruleAppDef, defRefs, allowAnyUser));
				
				RuleApplicationDef revertedApp = ToRuleapp(xml);
				// The schema has no lookup entry, so its state is set through SchemaCatalogState
				// instead.
				foreach(Def defRef in defRefs) {
					if(defRef.DefType == typeof(RuleApplicationSchemaDef)) {
						revertedApp.SchemaCatalogState = CatalogState.CheckedIn;
					}
					else {
						RuleRepositoryDefBase def = revertedApp.LookupItemReturnNull(defRef.Guid);
						if(def != null) {
							RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.CheckedIn);
						}
					}
				}

				// The reverted defs are ignored so AddClientOnlyDefs does not copy their pre-undo
				// versions back in.
				AddClientOnlyDefs(ruleAppDef, revertedApp, defRefs.ConvertAll(def => def.Guid));

				return revertedApp;
			}
			finally {
				LogEvents("UndoDefCheckouts");
			}
		}

		/// <summary>
		/// Undoes the checkout of an entire CheckoutSet. It is assumed that the ruleAppDef provided is up-to-date with respect to
		/// the information stored in the CheckoutInfo.RuleAppSchemaId field.
		/// </summary>
		/// <param name="ruleAppDef">The rule app def</param>
		/// <param name="info">The checkout set</param>
		/// <param name="allowAnyUser">true to ignore the user ID on file for the CheckoutSet when deciding whether to undo the checkout.</param>
		/// <returns>The RuleApplicationDef reflecting the undone changes on the CatalogService.</returns>
		public RuleApplicationDef UndoCheckoutSet(RuleApplicationDef ruleAppDef, CheckoutInfo info, bool allowAnyUser) {
			DefXml xml;
			Def app;
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }
			if(info == null) { throw new ArgumentNullException("info"); }

			try {
				app = Def.FromDefBase(ruleAppDef);
				xml = DefXml.None;
				
				TrackEvent(EventType.OtherServerCalls, _ => xml = _proxy.UndoCheckoutSet(app, ruleAppDef, info.Id, allowAnyUser));

				RuleApplicationDef revertedApp = ToRuleapp(xml);

				foreach(DefInfo di in info.Defs) {
					RuleRepositoryDefBase def = revertedApp.LookupItemReturnNull(di.Key.Guid);
					if(def != null) {
						RuleRepositoryDefBase.SetRecursiveCatalogState(def, CatalogState.CheckedIn);
					}
				}

				// Client-only defs are carried over only when the set held something other than
				// the app itself.
				if(info.Defs.Exists(di => di.Key.DefType != typeof(RuleApplicationDef))) {
					List<Guid> toIgnore = new List<Guid>();
					info.Defs.ForEach(di => toIgnore.Add(di.Key.Guid));
					AddClientOnlyDefs(ruleAppDef, revertedApp, toIgnore);
				}

				return revertedApp;
			}
			finally {
				LogEvents("UndoCheckoutSets");
			}
		}

		/// <summary>
		/// Moves defs that were Added or Unknown on the client and are missing after the undo from
		/// the old tree into the new one, so local-only work survives the revert.
		/// </summary>
		private static void AddClientOnlyDefs(RuleApplicationDef priorToUndo, RuleApplicationDef afterUndo, List<Guid> toIgnore) {
			var defsToAdd = new List<RuleRepositoryDefBase>();
			Predicate<RuleRepositoryDefBase> visitor = def => {
			                      	// DataElementDef and EndPointDef are matched only through
			                      	// subclasses, because IsSubclassOf is false for the exact base
			                      	// type.
			                      	if(def is RuleSetDef || def is CategoryDef || def is UdfLibraryDef || def.GetType().IsSubclassOf(typeof(DataElementDef)) || def.GetType().IsSubclassOf(typeof(EndPointDef))) {
			                      		if(def.CatalogState == CatalogState.Added || def.CatalogState == CatalogState.None) {
			                      			if(!toIgnore.Contains(def.Guid)) {
			                      				if(afterUndo.LookupItemReturnNull(def.Guid) == null) {
			                      					defsToAdd.Add(def);
			                      				}
			                      			}
			                      		}
			                      		return false; //we do not need to visit any child so returning here.
			                      	}
			                      	// Children are visited only under the app node, so only
			                      	// top-level defs in these collections are considered.
			                      	return def is RuleApplicationDef;
			                      };
			priorToUndo.VisitDefs(visitor);

			foreach(RuleRepositoryDefBase d in defsToAdd) {
				RuleRepositoryDefCollection priorToUndoCollection = null;
				RuleRepositoryDefCollection afterUndoCollection = null;
				if(d is RuleSetDef) {
					//we need ordered rule set def
					priorToUndoCollection = priorToUndo.RuleSets;
					afterUndoCollection = afterUndo.RuleSets;
				}
				else if(d is CategoryDef) {
					priorToUndoCollection = priorToUndo.Categories;
					afterUndoCollection = afterUndo.Categories;
				}
				else if(d is UdfLibraryDef) {
					priorToUndoCollection = priorToUndo.UdfLibraries;
					afterUndoCollection = afterUndo.UdfLibraries;
				}
				else if(d.GetType().IsSubclassOf(typeof(DataElementDef))) {
					priorToUndoCollection = priorToUndo.DataElements;
					afterUndoCollection = afterUndo.DataElements;
				}
				else if(d.GetType().IsSubclassOf(typeof(EndPointDef))) {
					priorToUndoCollection = priorToUndo.EndPoints;
					afterUndoCollection = afterUndo.EndPoints;
				}

				// Keeps roughly the old position, clamped to the end of the target collection.
				// Example: index 5 with 3 items in the target inserts at 3.
				int index = priorToUndoCollection.IndexOf(d);
				priorToUndoCollection.Remove(d); //removing from the other collection
				// Detached from its old parent before insertion, so it belongs to only one tree.
				d.SetParent(null);

				if(index > afterUndoCollection.Count) {
					index = afterUndoCollection.Count;
				}
				afterUndoCollection.Insert(index, d);
			}
		}
		#endregion

		#region Definition Maintenance API

		/// <summary>
		/// Deletes the latest revision of a rule application. 
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application whose latest revision to delete.</param>
		/// <returns>The latest RuleApplicationDef available in the cataolg after the revision is deleted.'</returns>
		public RuleApplicationDef DeleteLatestRuleAppRevision(Guid ruleAppGuid) {
			RuleApplicationDef result;
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				result = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => {
				                             	DefXml defXml = _proxy.DeleteLatestRuleAppRevision(ruleAppGuid);
				                             	result = ToRuleapp(defXml);
				                             });
				
				return result;
			}
			finally {
				LogEvents("DeleteLatestRuleAppRevision");
			}
		}
			
		/// <summary>
		/// Deletes the latest revision of a rule application. Note that the revision to be deleted is identified based of the rule application Guid and not by the entire object. If a previous but non-latest revision
		/// is provided as parameter, the method will delete the latest revision of the rule application. 
		/// Always verify the return value if the entire rule application object is given as input to this function.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be deleted. Only the rule app object's guid is used to identify which latest revision to delete; all else is irrelevant.</param>
		/// <returns>The latest RuleApplicationDef available in the cataolg after the revision is deleted.'</returns>
		public RuleApplicationDef DeleteLatestRuleAppRevision(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }
			return DeleteLatestRuleAppRevision(ruleAppDef.Guid);
		}


		/// <summary>
		/// Deletes the latest revision of a rule application. 
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application whose latest revision to delete.</param>
		/// <returns>The latest RuleApplicationDef available in the cataolg after the revision is deleted.'</returns>
		public RuleApplicationDef DeleteLatestRuleAppRevision(string ruleAppName) {
			RuleApplicationDef result;
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}
			
			try {
				result = null;
				TrackEvent(EventType.OtherServerCalls, _ => {
				                             	Guid ruleAppGuid = Guid.Empty;
				                             	// The name lookup runs inside the timed call, so its
				                             	// round trip is counted in OtherServiceCallTime.
				                             	// Name matching is exact and case-sensitive, and the
				                             	// first match wins.
				                             	foreach(RuleAppInfo rai in GetRuleAppSummary(true)) {
				                             		if(rai.Name != ruleAppName) { continue; }
				                             		ruleAppGuid = rai.AppGuid;
				                             		break;
				                             	}
				                             	if(ruleAppGuid == Guid.Empty) { throw new RuleException(@"Rule Application name '" + ruleAppName + "' not found in catalog."); }

				                             	DefXml defXml = _proxy.DeleteLatestRuleAppRevision(ruleAppGuid);
				                             	result = ToRuleapp(defXml);
				                             });
				
				return result;
			}
			finally {
				LogEvents("DeleteLatestRuleAppRevision");
			}
		}

		/// <summary>
		/// Deletes all revisions previous to the maxRevisionToKeep.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application whose previous revisions to delete.</param>
		/// <param name="maxRevisionToKeep">The maximum revision to keep. When 0 is provided, it will delete all previous revisions. When 1 is provided, it will delete all previous revisions except 1. </param>
		public void DeletePreviousRuleAppRevisions(Guid ruleAppGuid, int maxRevisionToKeep) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.DeletePreviousRuleAppRevisions(ruleAppGuid, maxRevisionToKeep));
			}
			finally {
				LogEvents("DeletePreviousRuleAppRevisions");
			}
		}

		/// <summary>
		/// Deletes all revisions previous to the maxRevisionToKeep.
		/// Note that the ruleAppDef.Revision property is ignored when performing the deletion. ruleAppDef.Guid is used to identify what needs to be deleted.
		/// If checkout exists on the given rule app or its defs, the operation to delete rule will fail. The checkout should either be undone or checked in.
		/// </summary>
		/// <param name="ruleAppDef">The rule application whose previous revisions to delete.</param>
		/// <param name="maxRevisionToKeep">The maximum revision to keep. When 0 is provided, it will delete all previous revisions. When 1 is provided, it will delete all previous revisions except 1. </param>
		public void DeletePreviousRuleAppRevisions(RuleApplicationDef ruleAppDef, int maxRevisionToKeep) {
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }
			DeletePreviousRuleAppRevisions(ruleAppDef.Guid, maxRevisionToKeep);
		}


		/// <summary>
		/// Deletes all revisions previous to the maxRevisionToKeep.
		/// 
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application whose previous versions to be deleted.</param>
		/// <param name="maxRevisionToKeep">Specifies the maximum revision to keep from the specified rule app. Specify 0 to delete all the revisions other than the lastest revision of the rule app (latest revision will not be deleted).
		/// Specifying 1 will delete all the revisions excluding the latest and 1 (lowest) revisions.</param>
		public void DeletePreviousRuleAppRevisions(string ruleAppName, int maxRevisionToKeep) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => {
								Guid ruleAppGuid = Guid.Empty;
								foreach(RuleAppInfo rai in GetRuleAppSummary(true)) {
									if(rai.Name != ruleAppName) { continue; }
									ruleAppGuid = rai.AppGuid;
									break;
								}
								if(ruleAppGuid == Guid.Empty) { throw new RuleException(@"Rule Application name '" + ruleAppName + "' not found in catalog."); }

								_proxy.DeletePreviousRuleAppRevisions(ruleAppGuid, maxRevisionToKeep);
				                             });
				
			}
			finally {
				LogEvents("DeletePreviousRuleAppRevisions");
			}
		}

		/// <summary>
		/// Deletes the workspace revision (the checked out definitions).
		/// 
		/// This method is strictly available to system admins.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application whose workspace revisions to delete.</param>
		/// <param name="userId">User Id of user whose revisions are to be deleted.</param>
		public void DeleteWorkspaceRevision(Guid ruleAppGuid, int userId) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.DeleteWorkspaceRevision(ruleAppGuid, userId));
				
			}
			finally {
				LogEvents("DeleteWorkspaceRevision");
			}
		}

		/// <summary>
		/// Deletes all revisions of a rule app in the catalog.
		/// 
		/// This operation is not reversible.
		/// 
		/// This method is strictly available to system admins.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application.</param>
		public void DeleteAllRuleAppRevisions(Guid ruleAppGuid) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.DeleteAllRuleAppRevisions(ruleAppGuid));
				
			}
			finally {
				LogEvents("DeleteAllRuleAppRevisions");
			}
		}


		/// <summary>
		/// Deletes all revisions of the rule app in the catalog.
		/// 
		/// This operation is not reversible.
		/// 
		/// This method is strictly available to system admins.
		/// </summary>
		/// <param name="ruleAppDef">The rule applicaiton (only a GUID is relevant)</param>
		public void DeleteAllRuleAppRevisions(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }
			DeleteAllRuleAppRevisions(ruleAppDef.Guid);
		}


		/// <summary>
		/// Deletes all revisions of the rule app in the catalog.
		/// 
		/// This operation is not reversible.
		/// 
		/// This method is strictly available to system admins.
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application.</param>
		public void DeleteAllRuleAppRevisions(string ruleAppName) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => {
				                             	Guid ruleAppGuid = Guid.Empty;
				                             	foreach(RuleAppInfo rai in GetRuleAppSummary(true)) {
				                             		if(rai.Name != ruleAppName) { continue; }
				                             		ruleAppGuid = rai.AppGuid;
				                             		break;
				                             	}
				                             	if(ruleAppGuid == Guid.Empty) { throw new RuleException(@"Rule Application name '" + ruleAppName + "' not found in catalog."); }

				                             	_proxy.DeleteAllRuleAppRevisions(ruleAppGuid);
				                             });
				
			}
			finally {
				LogEvents("DeleteAllRuleAppRevisions");
			}
		}

		#endregion


		#region Label API Support

		/// <summary>
		/// Creates an empty label, useful for creating a RuleApplicationDef Select List before any RuleApps have been created.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <param name="comments">The comments include summary info on how this label is to be used. (not null)</param>
		public void CreateLabel(string label, string comments) {
			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			if(comments == null) {
				comments = "";
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.CreateLabel(label, comments));
				
			}
			finally {
				LogEvents("CreateLabel");
			}
		}

		/// <summary>
		/// Renames an existing label throughout the system.
		/// </summary>
		/// <param name="oldLabel">The old label.</param>
		/// <param name="newLabel">The new label.</param>
		public void RenameLabel(string oldLabel, string newLabel) {
			if(string.IsNullOrWhiteSpace(oldLabel)) {
				throw new ArgumentNullException("oldLabel");
			}

			if(string.IsNullOrWhiteSpace(newLabel)) {
				throw new ArgumentNullException("newLabel");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.RenameLabel(oldLabel, newLabel));
				
			}
			finally {
				LogEvents("RenameLabel");
			}
		}

		/// <summary>
		/// Associates a rule application with a label, which can be used as a select list item.
		/// The label must already exist in the RuleCatalog.
		/// </summary>
		/// <param name="ruleAppDef">The rule application.</param>
		/// <param name="label">The label.</param>
		public void ApplyLabel(RuleApplicationDef ruleAppDef, string label) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			ApplyLabel(Def.FromDefBase(ruleAppDef), label);
		}

		/// <summary>
		/// Associates a rule application with a label, which can be used as a select list item.
		/// The label must already exist in the RuleCatalog.
		/// </summary>
		/// <param name="app">The rule application.</param>
		/// <param name="label">The label.</param>
		public void ApplyLabel(Def app, string label) {
			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			if(app.DefType != typeof(RuleApplicationDef)) {
				throw new ArgumentException("Labels can only be applied to RuleApplicationDefs.");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.ApplyLabel(label, app));
			}
			finally {
				LogEvents("ApplyLabel");
			}
		}

		/// <summary>
		/// Removes a label from the latest revision of rule app association.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application.</param>
		/// <param name="label">The label.</param>
		public void RemoveLabel(Guid ruleAppGuid, string label) {
			if(ruleAppGuid == Guid.Empty) {
				// An empty guid is reported as ArgumentNullException here, unlike the other guid
				// checks.
				throw new ArgumentNullException("ruleAppGuid");
			}

			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.RemoveLabel(label, ruleAppGuid));
			}
			finally {
				LogEvents("RemoveLabel");
			}
		}

		/// <summary>
		/// Removes a label from a specific revision of rule app association.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application.</param>
		/// <param name="revision">The revision.</param>
		/// <param name="label">The label.</param>
		public void RemoveLabel(Guid ruleAppGuid, int revision, string label) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentNullException("ruleAppGuid");
			}

			// Public revisions start at 1.
			if(revision < 1) {
				throw new ArgumentOutOfRangeException("revision must be greater than 0");
			}

			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.RemoveLabel(label, ruleAppGuid, revision));
			}
			finally {
				LogEvents("RemoveLabel");
			}
		}
		#endregion

		#region Definition Sharing & Management API Support

		/// <summary>
		/// Sets a def to deprecated or not. When a def is deprecated, it can still be used by rule apps to
		/// mark the def as deprecated in company-specific rule creation interfaces.
		/// </summary>
		/// <param name="def">The def.</param>
		/// <param name="isDeprecated">If <c>true</c>, the def is deprecated.</param>
		public void SetDeprecatedFlagForDef(RuleRepositoryDefBase def, bool isDeprecated) {
			if(def == null) {
				throw new ArgumentNullException("def");
			}

			SetDeprecatedFlagForDef(def.Guid, isDeprecated);
		}

		/// <summary>
		/// Sets a def to deprecated or not. When a def is deprecated, it can still be used by rule apps to
		/// mark the def as deprecated in company-specific rule creation interfaces.
		/// </summary>
		/// <param name="defGuid">The def GUID.</param>
		/// <param name="isDeprecated">If <c>true</c>, the def is deprecated.</param>
		public void SetDeprecatedFlagForDef(Guid defGuid, bool isDeprecated) {
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.SetDeprecatedFlagForDef(defGuid, isDeprecated));
			}
			finally {
				LogEvents("SetDeprecatedFlagForDef");
			}
		}

		/// <summary>
		/// Sets a def to ba ble to be shared or not.
		/// </summary>
		/// <param name="def">The def.</param>
		/// <param name="isShareable">If <c>true</c>, the def has the ability to be shared between rule apps.</param>
		public void SetShareableFlagForDef(RuleRepositoryDefBase def, bool isShareable) {
			if(def == null) {
				throw new ArgumentNullException("def");
			}

			// The local def's sharing state is updated only after the server call succeeds.
			SetShareableFlagForDef(def.Guid, isShareable);

			if(isShareable) {
				def.CatalogSharingState = CatalogSharingState.Shared;
			}
			else {
				def.CatalogSharingState = CatalogSharingState.None;
			}
		}

		/// <summary>
		/// Sets a def to ba ble to be shared or not.
		/// </summary>
		/// <param name="defGuid">The def GUID.</param>
		/// <param name="isShareable">If <c>true</c>, the def has the flag set.</param>
		public void SetShareableFlagForDef(Guid defGuid, bool isShareable) {
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.SetShareableFlagForDef(defGuid, isShareable));
			}
			finally {
				LogEvents("SetShareableFlagForDef");
			}
		}

		/// <summary>
		/// Sets a rule app definition to create new defs everytime (non-shareable) or share defs which already exists in other rule apps (shareable).
		/// </summary>
		/// <param name="ruleAppDef">The rule app definition.</param>
		/// <param name="newDefsShareable">If <c>false</c> a for new def is created everytime versus if <c>true</c> a new def is created only if the def doesn't exist in the catalog.</param>
		public void SetNewDefsShareableFlagForRuleApp(RuleApplicationDef ruleAppDef, bool newDefsShareable) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			SetNewDefsShareableFlagForRuleApp(ruleAppDef.Guid, newDefsShareable);
		}

		/// <summary>
		/// Sets a rule app definition to create new defs everytime (non-shareable) or share defs which already exists in other rule apps (shareable).
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule app definition.</param>
		/// <param name="newDefsShareable">If <c>false</c> a for new def is created everytime versus if <c>true</c> a new def is created only if the def doesn't exist in the catalog.</param>
		public void SetNewDefsShareableFlagForRuleApp(Guid ruleAppGuid, bool newDefsShareable) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.SetNewDefsShareableFlagForRuleApp(ruleAppGuid, newDefsShareable));
			}
			finally {
				LogEvents("SetNewDefsShareableFlagForRuleApp");
			}
		}

		/// <summary>
		/// Sets the master rule app for the given def
		/// </summary>
		/// <param name="defGuid">The def GUID.</param>
		/// <param name="masterRuleApp">The master rule app, or null to clear the master rule app.</param>
		public void SetMasterRuleAppForDef(Guid defGuid, Guid? masterRuleApp) {
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.SetMasterRuleappForDef(defGuid, masterRuleApp));
			}
			finally {
				LogEvents("SetMasterRuleAppForDef");
			}
		}

		/// <summary>
		/// Sets the master rule app for the given def
		/// </summary>
		/// <param name="def">The def.</param>
		/// <param name="masterRuleApp">The master rule app, or null to clear the master rule app.</param>
		public void SetMasterRuleAppForDef(RuleRepositoryDefBase def, Guid? masterRuleApp) {
			if(def == null) {
				throw new ArgumentNullException("def");
			}

			SetMasterRuleAppForDef(def.Guid, masterRuleApp);
		}

		/// <summary>
		/// Sets the isActive flag for the given rule app in the RuleAppRevision table. In other words, sets it per revision instead of
		/// across all revisions. This will not set the flags for this revision across the board throughout the catalog.
		/// </summary>
		/// <param name="ruleAppGuid">The rule app GUID.</param>
		/// <param name="isActive">if set to <c>true</c> [is active].</param>
		public void SetIsActiveFlagForRuleApp(Guid ruleAppGuid, bool isActive) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				TrackEvent(EventType.OtherServerCalls, _ => _proxy.SetIsActiveFlagForRuleApp(ruleAppGuid, isActive));
			}
			finally {
				LogEvents("SetIsActiveFlagForRuleApp");
			}
		}

		/// <summary>
		/// Sets the isActive flag for the given rule app with the GUID of <paramref name="ruleAppDef"/> depending on the revision of the <paramref name="ruleAppDef"/>. It sets up flag at the revision specific level instead of across all revision.
		/// </summary>
		/// <param name="ruleAppDef">The rule app def.</param>
		/// <param name="isActive">if set to <c>true</c> makes the rule application active.</param>
		public void SetIsActiveFlagForRuleApp(RuleApplicationDef ruleAppDef, bool isActive) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			SetIsActiveFlagForRuleApp(ruleAppDef.Guid, isActive);
		}
		#endregion

		#region Information API Support
		/// <summary>
		/// Gets stale def information for the given rule app. A stale def is one that was modified in the master
		/// rule app after a rule app binds a copy of the same def in its own tree.
		/// </summary>
		public StaleDefInfo GetStaleDefsForRuleApp(RuleApplicationDef ruleAppDef) {
			List<Def> defs;
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			try {
				StaleDefInfo staleDefs = null;
				defs = new List<Def>(new[] { Def.FromDefBase(ruleAppDef), Def.FromRuleAppSchema(ruleAppDef) });
				ruleAppDef.VisitDefs(def => {
				                     	if (RuleRepositoryDefBase.IsCatalogManagedDef(def))
				                     		defs.Add(Def.FromDefBase(def));
				                     });

				TrackEvent(EventType.OtherServerCalls, _ => staleDefs = _proxy.GetStaleDefsForRuleApp(Def.FromDefBase(ruleAppDef), defs));

				return staleDefs;
			}
			finally {
				LogEvents("GetStaleDefsForRuleApp");
			}
		}

		/// <summary>
		/// Updates all stale defs in the given rule app, as per <see cref="GetStaleDefsForRuleApp"/>.
		/// This updates all defs in the given rule app except for Aspects on RuleSetDefs.
		/// Either replaces the existing dependent def in the rule app with a newer revision in the catalog,
		/// or replaces it with a copy of the same master def at its latest revision.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <returns>A copy of the supplied RuleApplicationDef containing any changes.</returns>
		public RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			// The content code is taken before the refresh so the returned copy can compare
			// against the state before refreshing.
			int contentCode = ruleAppDef.GetContentCode();

			StaleDefInfo sdi = GetStaleDefsForRuleApp(ruleAppDef);
			var defsToRefresh = new List<Def>();
			// Fetches stale defs first, then refreshes just those keys.
			foreach(DefInfo di in sdi.Defs) {
				defsToRefresh.Add(di.Key);
			}

			var ret = UpdateStaleDefsIxbeLixApp(ruleAppDef, defsToRefresh);
			ret._originalContentCode = contentCode;

			return ret;
		}

		/// <summary>
		/// Updates all stale defs in the given collection of supplied rule elements.
		/// </summary>
		/// <remarks>
		/// Restrictions on <c>defsToRefresh</c> include:
		/// 	- The defs are not Aspects hosted by a RuleSetDef. If they are, they will be ignored.
		/// </remarks>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <param name="defsToRefresh">The collection of defs to be refreshed (not null).</param>
		/// <returns>A copy of the RuleApplicationDef, containing any updated defs from the catalog.</returns>
		public RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defsToRefresh) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(defsToRefresh == null) {
				throw new ArgumentNullException("defsToRefresh");
			}

			int contentCode = ruleAppDef.GetContentCode();

			RuleApplicationDef ret = UpdateStaleDefsIxbeLixApp(ruleAppDef, Def.FromDefList(new List<RuleRepositoryDefBase>(defsToRefresh)));
			ret._originalContentCode = contentCode;

			return ret;
		}

		/// <summary>
		/// Updates all stale defs in the given collection of supplied rule elements.
		/// </summary>
		/// <remarks>
		/// Restrictions on <c>defsToRefresh</c> include:
		/// 	- The defs are not Aspects hosted by a RuleSetDef. If they are, they will be ignored.
		/// </remarks>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <param name="defsToRefresh">The collection of defs to be refreshed (not null).</param>
		/// <returns>A copy of the RuleApplicationDef, containing any updated defs from the catalog.</returns>
		public RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef, ICollection<Def> defsToRefresh) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			if(defsToRefresh == null) {
				throw new ArgumentNullException("defsToRefresh");
			}

			try {
				var correlatedDefs = new List<Def>();
				foreach(Def def in defsToRefresh) {
					// Each key is turned back into a reference from the local app, so the service
					// sees the client's current revisions; unknown guids are dropped.
					if(def.DefType == typeof(RuleApplicationDef)) {
						correlatedDefs.Add(Def.FromDefBase(ruleAppDef));
					}
					else if(def.DefType == typeof(RuleApplicationSchemaDef)) {
						correlatedDefs.Add(Def.FromRuleAppSchema(ruleAppDef));
					}
					else {
						RuleRepositoryDefBase d = ruleAppDef.LookupItemReturnNull(def.Guid);
						if(d != null) {
							correlatedDefs.Add(Def.FromDefBase(d));
						}
					}
				}

				DefXml result = null;
				int originalContentCode = ruleAppDef.OriginalContentCode;
				
				TrackEvent(EventType.OtherServerCalls, _ => result = _proxy.UpdateStaleDefs(Def.FromDefBase(ruleAppDef),
				                             																											RuleAppMetadata.Create(ruleAppDef),
				                             																											correlatedDefs,
				                             																											ruleAppDef.SavedDataSessionToken));

				RuleApplicationDef updatedApp = ToRuleapp(result);

				// Keeps the caller's original content code so later change detection still
				// compares against the pre-refresh baseline.
				updatedApp._originalContentCode = originalContentCode;
				return updatedApp;
			}
			finally {
				LogEvents("UpdateStaleDefsIxbeLixApp");
			}
		}
		
		/// <summary>
		/// Gets a rule application from the catalog expressed as <paramref name="app"/>and reads it into memory.
		/// This method returns the rule application at the latest revision <see cref="Def.Revision"/>.
		/// </summary>
		public RuleApplicationDef GetRuleApp(Def app) {
			try {
				DefXml defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetRuleApp(app));

				
				return ToRuleapp(defXml);
			}
			finally {
				LogEvents("GetRuleApp");
			}
		}

		/// <summary>
		/// Gets the latest revision of the specified rule application from the RuleCatalog.
		/// </summary>
		public RuleApplicationDef GetLatestRuleAppRevision(string ruleAppName) {
			return GetLatestRuleAppRevision(ruleAppName, DefRefreshBehavior.None);
		}

		/// <summary>
		/// Gets the latest revision of the specified rule application from the RuleCatalog.
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application to retrieve</param>
		/// <param name="refreshBehavior">Whether to inspect dependent defs for updates.</param>
		public RuleApplicationDef GetLatestRuleAppRevision(string ruleAppName, DefRefreshBehavior refreshBehavior) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}

			try {
				DefXml defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetLatestRuleAppRevision(ruleAppName));
				
				RuleApplicationDef result = ToRuleapp(defXml);

				if(refreshBehavior == DefRefreshBehavior.All) {
					result = UpdateStaleDefsIxbeLixApp(result);
				}

				return result;
			}
			finally {
				LogEvents("GetLatestRuleApplication");
			}
		}

		/// <summary>
		/// Gets the latest revision of the specified rule application from the RuleCatalog.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application to be retrieved.</param>
		public RuleApplicationDef GetLatestRuleAppRevision(Guid ruleAppGuid) {
			return GetLatestRuleAppRevision(ruleAppGuid, DefRefreshBehavior.None);
		}

		/// <summary>
		/// Gets schema guid for the latest Public revision of rule app specified by <paramref name="ruleAppGuid"/> from the RuleCatalog.
		/// It scours through the rule app XML and retrieves the Schema Guid from RuleApplicationDef XML object.
		/// and there after discards the XML containing RuleApplicationD object.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of rule app whose schema guid is to be retrieved.</param>
		public Guid GetSchemaGuidForLatestRuleAppRevision(Guid ruleAppGuid) {
			DefXml defXml;
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				Guid schemaGuid = Guid.Empty;
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetLatestRuleAppRevision(ruleAppGuid));


				// Reads only up to the first RuleApplicationDef element and returns Guid.Empty if
				// there is none; a missing SchemaGuid attribute makes Guid.Parse throw.
				using(XmlReader xmlReader = XmlReader.Create(new StringReader(defXml.Xml))) {
					while(xmlReader.Read()) {
						if(xmlReader.Name != "RuleApplicationDef") continue;

						//SchemaGuid is the attribute of RuleApplicationDef element and gives us the SchemaGuid we are looking for.
						schemaGuid = Guid.Parse(xmlReader.GetAttribute("SchemaGuid"));
						break;
					}
				}

				return schemaGuid;
			}
			finally {
				LogEvents("GetSchemaGuidForLatestRuleAppRevision");
			}
		}

		/// <summary>
		/// Gets the latest revision of the specified rule application from the RuleCatalog.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application to be retrieved.</param>
		/// <param name="refreshBehavior">Whether to inspect dependent defs for updates.</param>
		public RuleApplicationDef GetLatestRuleAppRevision(Guid ruleAppGuid, DefRefreshBehavior refreshBehavior) {
			DefXml defXml;
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetLatestRuleAppRevision(ruleAppGuid));
				
				RuleApplicationDef result = ToRuleapp(defXml);

				if(refreshBehavior == DefRefreshBehavior.All) {
					result = UpdateStaleDefsIxbeLixApp(result);
				}

				return result;
			}
			finally {
				LogEvents("GetLatestRuleAppRevision");
			}
		}

		/// <summary>
		/// Gets a specific public revision of the given rule app.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application to be retrieved.</param>
		/// <param name="publicRevision">The index of the rule application's revision.</param>
		public RuleApplicationDef GetSpecificRuleAppRevision(Guid ruleAppGuid, int publicRevision) {
			DefXml defXml;
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			try {
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetSpecificRuleAppRevision(ruleAppGuid, publicRevision));
				
				return ToRuleapp(defXml);
			}
			finally {
				LogEvents("GetSpecificRuleAppRevision");
			}
		}

		/// <summary>
		/// Gets the RuleApplicationDef object with an associated label.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application GUID.</param>
		/// <param name="label">The label.</param>
		public RuleApplicationDef GetRuleAppByLabel(Guid ruleAppGuid, string label) {
			DefXml defXml;
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}
			try {
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetRuleAppByLabel(ruleAppGuid, label));
				
				return ToRuleapp(defXml);
			}
			finally {
				LogEvents("GetRuleAppByLabel");
			}
		}
		#endregion

		#region Schema-Related Calls
		/// <summary>
		/// Replaces the RuleApplicationDef's schema with a different, sharable
		/// RuleAppDef schema.
		/// </summary>
		/// <param name="ruleAppDef">The RuleApplicationDef whose schema to replace.</param>
		/// <param name="newSchema">The new schema.</param>
		/// <remarks>
		/// <para>Note that no SchemaElements are copied from the original RuleApplicationDef's schema
		/// into the new RuleApplicationDef's schema. You can call
		/// <see cref="GetSchemaElementsForRuleAppSchema"/> prior to replacing the
		/// schema to obtain any SchemaElements you wish to copy into the new schema.</para>
		/// </remarks>
		public RuleApplicationDef ReplaceRuleAppSchema(RuleApplicationDef ruleAppDef, Def newSchema) {
			return ReplaceRuleAppSchema(ruleAppDef, newSchema, null);
		}

		/// <summary>
		/// Replaces the RuleApplicationDef's schema with a different, sharable RuleAppDef schema
		/// and adds elements specified in <paramref name="implicitElements"/> to the new schema.
		/// </summary>
		/// <param name="ruleAppDef">The RuleApplicationDef whose schema to replace.</param>
		/// <param name="newSchema">The new schema.</param>
		/// <param name="implicitElements">The elements.</param>
		/// <remarks>
		/// <para>Note that <paramref name="implicitElements"/> must be either a DataElementDef or EndPointDef, others will be skipped.</para>
		/// </remarks>
		public RuleApplicationDef ReplaceRuleAppSchema(RuleApplicationDef ruleAppDef, Def newSchema, IEnumerable<RuleRepositoryDefBase> implicitElements) {
			if(ruleAppDef == null) { throw new ArgumentNullException("ruleAppDef"); }
			if(newSchema.DefType != typeof(RuleApplicationSchemaDef)) { throw new ArgumentException("Parameter does not correspond to a ruleapp schema.", "newSchema"); }

			// The input app is left untouched; all schema changes are made on the copy.
			var result = ruleAppDef.Copy() as RuleApplicationDef;

			try {
				SchemaSharingInfo info = null;

				TrackEvent(EventType.GetDefs, _ => info = _proxy.GetSchemaSharingInfo(newSchema));

				// Fails before anything is changed if the target schema is not shareable.
				if(!info.SchemaInfo.IsShareable) {
					throw new IxbeLixCatalogException(info.SchemaInfo.Key, IxbeLixCatalogError.DefNotShareable);
				}

				RuleAppSchema.ReplaceSchema(result, info);

				if(implicitElements != null) {
					foreach(RuleRepositoryDefBase def in implicitElements) {
						if(def is DataElementDef) {
                            result.DataElements.Add(def.CopyWithSameGuids());
							// The source def is marked shareable on the server; the copy keeps the
							// same guids, so both refer to the same catalog def.
							SetShareableFlagForDef(def, true);
						}
						else if(def is EndPointDef && !result.EndPoints.Contains(def.Name)) {
                            result.EndPoints.Add(def.CopyWithSameGuids());
							SetShareableFlagForDef(def, true);
						}
					}
				}
			}
			finally {
				LogEvents("ReplaceRuleAppSchema");
			}

			return result;
		}

		/// <summary>
		/// Gets the schema elements contained within a given ruleapp schema.
		/// </summary>
		/// <param name="schema"></param>
		/// <returns></returns>
		public IList<RuleRepositoryDefBase> GetDefsForRuleAppSchema(Def schema) {
			List<DefXml> defs;

			if(schema.DefType != typeof(RuleApplicationSchemaDef)) {
				throw new ArgumentException("Parameter does not correspond to a ruleapp schema.", "schema");
			}

			try {
				defs = null;
				
				TrackEvent(EventType.GetDefs, _ => defs = _proxy.GetDefsForRuleAppSchema(schema));
				
				var results = new List<RuleRepositoryDefBase>();
				for(int i = 0; i < defs.Count; i++) {
					results.Add(DefXml.ToDef(defs[i]));
				}

				return results;
			}
			finally {
				LogEvents("GetDefsForRuleAppSchema");
			}
		}
		#endregion

		#region Other API

		/// <summary>
		/// Gets a def with the given def. Will not work for RuleApplicationDefs,
		/// or RuleApplicationSchemaDefs.
		/// </summary>
		/// <param name="def">The Def.</param>
		public RuleRepositoryDefBase GetDef(Def def) {
			DefXml defXml;
			// Apps and schemas are loaded with GetRuleApp instead.
			if(def.DefType == typeof(RuleApplicationDef) || def.DefType == typeof(RuleApplicationSchemaDef)) {
				throw new ArgumentException("GetDef is not for use with RuleApplicationDefs or ruleapp schemas; use GetRuleApp instead.", "def");
			}

			try {
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetDef(def));
				
				return ToDef(defXml);
			}
			finally {
				LogEvents("GetDef");
			}
		}

		/// <summary>
		/// Gets the a specific public revision of the given def. Will not work for
		/// RuleApplicationDefs or RuleApplicationSchemaDefs.
		/// </summary>
		/// <param name="defGuid">The def Guid.</param>
		/// <param name="publicRevision">The public Revision.</param>
		public RuleRepositoryDefBase GetSpecificDefRevision(Guid defGuid, int publicRevision) {
			DefXml defXml;
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				defXml = null;
				
				TrackEvent(EventType.GetDefs, _ => defXml = _proxy.GetSpecificDefRevision(defGuid, publicRevision));
				
				return ToDef(defXml);
			}
			finally {
				LogEvents("GetSpecificDefRevision");
			}
		}

		/// <summary>
		/// Gets summaries of all Rule Applications in the RuleCatalog.
		/// After fetching this data, use <see cref="GetDefsForRuleApp(RuleApplicationDef)"/>.
		/// </summary>
		/// <param name="includeCheckoutsForAllUsers">if set to <c>true</c> [include checkouts for all users].</param>
		/// <returns></returns>
		public IEnumerable<RuleAppInfo> GetRuleAppSummary(bool includeCheckoutsForAllUsers) {
			List<RuleAppInfo> info;
			try {
				info = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => info = _proxy.GetRuleAppSummary(includeCheckoutsForAllUsers));
				
				return info;
			}
			finally {
				LogEvents("GetRuleAppSummary");
			}
		}

		/// <summary>
		/// Gets all rule apps in the RuleCatalog.
		/// </summary>
		/// <returns></returns>
		public IDictionary<DefInfo, RuleAppInfo> GetAllRuleApps() {
			List<RuleAppInfo> appInfo;
			try {
				appInfo = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => appInfo = _proxy.GetRuleAppSummary(true));
				
				List<DefInfo> apps = null;
				TrackEvent(EventType.OtherServerCalls, _ => apps = _proxy.GetAllRuleApps(User));

				var ret = new Dictionary<DefInfo, RuleAppInfo>();
				foreach(DefInfo app in apps) {
					// An app with no summary entry is mapped to null. Duplicate DefInfo keys make
					// Dictionary.Add throw.
					Predicate<RuleAppInfo> equalityPredicate = ai => ai.AppGuid == app.Key.Guid;

					RuleAppInfo rai = appInfo.Find(equalityPredicate);

					ret.Add(app, rai);
				}
				return ret;
			}
			finally {
				LogEvents("GetAllRuleApps");
			}
		}

		/// <summary>
		/// Gets the definitions for a given rule app.
		/// </summary>
		/// <param name="ruleAppDef">The rule application to be processed.</param>
		/// <returns>Detailed information about all the defs in the rule app.</returns>
		public RuleApplicationDefInfo GetDefsForRuleApp(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			try {
				RuleApplicationDefInfo info = null;
				
				TrackEvent(EventType.GetInfo, _ => info = _proxy.GetDefsForRuleApp(Def.FromDefBase(ruleAppDef)));
				
				// the call we just made to get rule app def info can't tell us what guid the rule app has, because guid information
				// lives in RuleRepositoryDefObjectMap table, keyed on DefType. Since RuleApp and Schema ruleapp both share def type, we
				// cannot resolve the guid server-side in the stored procedure.
				info.Guid = ruleAppDef.Guid;

				return info;
			}
			finally {
				LogEvents("GetDefsForRuleApp");
			}
		}

		/// <summary>
		/// Gets the def information for some defs that exist in the Catalog.
		/// </summary>
		/// <param name="defs">The defs.</param>
		/// <exception cref="ArgumentNullException">RuleCatalogConnection.GetDefInfo</exception>
		public IEnumerable<DefInfo> GetDefInfos(ICollection<RuleRepositoryDefBase> defs) {
			if(defs == null) {
				throw new ArgumentNullException("defs");
			}

			return GetDefInfos(Def.FromDefList(new List<RuleRepositoryDefBase>(defs)));
		}

		/// <summary>
		/// Gets the def information for some defs that exist in the Catalog.
		/// For any Def passed in that does not exist in the Catalog, the returned collection
		/// will contain that item and its properties will indicate that it does not exist
		/// in the catalog (e.g. LatestRevision = 0).
		/// 
		/// This method always gets information about defs, regardless of if whether
		/// they are checkouts, checkins or if users has access to the defs. The defs are treated
		/// like there is only one revision of that def. The Catalog Explorer uses this method to
		/// populate the Def Views pane.
		/// </summary>
		/// <param name="defs">The defs.</param>
		/// <exception cref="ArgumentNullException">RuleCatalogConnection.GetDefInfo</exception>
		public IEnumerable<DefInfo> GetDefInfos(ICollection<Def> defs) {
			if(defs == null) {
				throw new ArgumentNullException("defs");
			}

			try {
				List<DefInfo> results = null;
				
				TrackEvent(EventType.GetInfo, _ => results = _proxy.GetDefInfos(defs));
				
				return results;
			}
			finally {
				LogEvents("GetDefInfos");
			}
		}

		/// <summary>
		/// Gets all defs which are not deprecated, shareable, and which the current user has read-only access to.
		/// </summary>
		/// <returns></returns>
		public ResultMap<DefInfo, DefInfo> GetAllShareableDefs() {
			Dictionary<DefInfo, List<DefInfo>> results;
			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetAllShareableDefs(User));
				
				return new ResultMap<DefInfo, DefInfo>(results);
			}
			finally {
				LogEvents("GetAllShareableDefs");
			}
		}

		/// <summary>
		/// Gets all checkout sets from the server.
		/// </summary>
		/// <param name="forAllUsers">Indicates whether checkout sets are to be fetched for all users or just those of current user.</param>
		/// <returns>A list of all checkout sets, or an empty list if there are no checkout sets.</returns>
		public IEnumerable<CheckoutInfo> GetCheckoutSets(bool forAllUsers) {
			List<CheckoutInfo> results;
			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetCheckedOutDefs(forAllUsers));
				
				return results;
			}
			finally {
				LogEvents("GetCheckoutSets");
			}
		}

		/// <summary>
		/// Gets all checkout sets from the server, for a specific rule application.
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application.</param>
		/// <returns></returns>
		public IEnumerable<CheckoutInfo> GetCheckoutSets(Guid ruleAppGuid) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			// Only the current user's checkout sets are read, and results are filtered lazily when
			// enumerated.
			IEnumerable<CheckoutInfo> checkouts = GetCheckoutSets(false);

			foreach(CheckoutInfo ci in checkouts) {
				if(ci.RuleApp.Guid == ruleAppGuid) {
					yield return ci;
				}
			}
		}

		/// <summary>
		/// Gets all checkout sets from the server, for a specific rule application. This overload
		/// uses the rule app's guid; the version number is irrelevant.
		/// </summary>
		/// <param name="ruleAppDef">The rule application.</param>
		public IEnumerable<CheckoutInfo> GetCheckoutSets(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			return GetCheckoutSets(ruleAppDef.Guid);
		}

		/// <summary>
		/// Gets all defs which are currently checked out for a specific rule application, as indicated
		/// by the rule app GUID, but only for the current user.
		/// </summary>
		/// <param name="ruleAppGuid"></param>
		/// <returns></returns>
		public IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(Guid ruleAppGuid) {
			return GetCheckedoutDefsForRuleApp(ruleAppGuid, false);
		}

		/// <summary>
		/// Gets all defs which are currently checked out within the current user's checkouts, for a specific
		/// rule application.
		/// </summary>
		/// <param name="ruleAppDef">The rule application.</param>
		public IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(RuleApplicationDef ruleAppDef) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			return GetCheckedoutDefsForRuleApp(ruleAppDef.Guid);
		}

		/// <summary>
		/// Gets all defs which are checked out for a specific rule application, as indicated
		/// by the rule app GUID, optionally including defs currently checked out by users other than
		/// the current user.
		/// </summary>
		/// <param name="ruleAppGuid">The rule app GUID.</param>
		/// <param name="forAllUsers">if set to <c>true</c>, defs checked out by all users are included.</param>
		public IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(Guid ruleAppGuid, bool forAllUsers) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return CheckoutInfo.GetDefMap(GetCheckoutSets(forAllUsers), ruleAppGuid);
		}

		/// <summary>
		/// Gets all defs which are checked out within the current user's checkouts, for a specific
		/// rule application, optionally including defs currently checked out by users other than
		/// the current user.
		/// </summary>
		/// <param name="ruleAppDef">The rule application.</param>
		/// <param name="forAllUsers">if set to <c>true</c>, defs checked out by all users are included.</param>
		public IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(RuleApplicationDef ruleAppDef, bool forAllUsers) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			return GetCheckedoutDefsForRuleApp(ruleAppDef.Guid, forAllUsers);
		}

		/// <summary>
		/// Gets the checkin history for a single def, regardless of what rule app it might be in.
		/// </summary>
		/// <param name="defGuid">The def GUID.</param>
		public IDictionary<int, CheckinInfo> GetCheckinHistoryForDef(Guid defGuid) {
			Dictionary<int, CheckinInfo> results;
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetCheckinHistoryForDef(defGuid));

				
				return results;
			}
			finally {
				LogEvents("GetCheckinHistoryForDef");
			}
		}

		/// <summary>
		/// Gets the set of all defs in a rule app which have associated labels. This is used when viewing
		/// Rule Applications within labels.
		/// </summary>
		/// <param name="defGuid">The def GUID.</param>
		public ResultMap<Def, LabelInfo> GetLabelsForDef(Guid defGuid) {
			Dictionary<Def, List<LabelInfo>> results;
			if(defGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "defGuid");
			}

			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetLabelsForDef(defGuid));
				
				return new ResultMap<Def, LabelInfo>(results);
			}
			finally {
				LogEvents("GetLabelsForDef");
			}
		}

		/// <summary>
		/// Gets all defs which are associated with a specific label.
		/// </summary>
		/// <param name="label">The label.</param>
		public IEnumerable<DefInfo> GetDefsForLabel(string label) {
			List<DefInfo> results;
			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetDefsForLabel(label));
				
				return results;
			}
			finally {
				LogEvents("GetDefsForLabel");
			}
		}


		/// <summary>
		/// Gets a mapping of every label to a rule app in the catalog.
		/// </summary>
		public ResultMap<LabelInfo, DefInfo> GetAllLabels() {
			Dictionary<LabelInfo, List<DefInfo>> results;
			try {
				results = null;
				
				TrackEvent(EventType.OtherServerCalls, _ => results = _proxy.GetAllLabels(User));
				
				return new ResultMap<LabelInfo, DefInfo>(results);
			}
			finally {
				LogEvents("GetAllLabels");
			}
		}

		/// <summary>
		/// Gets a value indicating if a label exists.
		/// </summary>
		/// <param name="label">The label.</param>
		/// <returns>
		///   <c>true</c> if the label exists; otherwise, <c>false</c>.
		/// </returns>
		public bool DoesLabelExist(string label) {
			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			foreach(LabelInfo labelInfo in _proxy.GetAllLabels(User).Keys) {
				// Label names are compared ignoring case, so a label that differs only in case
				// counts as existing.
				if(labelInfo.Label.Equals(label, StringComparison.InvariantCultureIgnoreCase)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the 'sharable' status for a schema item or def so that it can no longer be bound with
		/// other rule apps. Call GetDefInfos(..) prior to calling this method if you are unsure if the
		/// def fits the criteria. The def must not be checked out or currently bound with the 
		/// <paramref name="ruleAppDef"/>.
		/// </summary>
		/// <param name="ruleAppDef">The rule application.</param>
		/// <param name="def">The def.</param>
		public void UnshareDef(RuleApplicationDef ruleAppDef, Def def) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			IDictionary<DefInfo, List<DefInfo>> defInfo = _proxy.GetAllShareableDefs(User);
			DefInfo key = null;
			// If several keys share the guid, the last one wins.
			foreach(DefInfo info in defInfo.Keys) {
				if(info.Key.Guid == def.Guid) {
					key = info;
				}
			}

			if(key == null) { throw new InvalidOperationException(string.Format("The Def has not been set as shareable in the catalog. It cannot be unshared. Def - {0}", def.Guid)); }
			if(key.IsCheckedOutRevision || key.IsCheckOutInProgress) { throw new InvalidOperationException(string.Format("The shared Def is checked out in the catalog. It cannot be unshared. Def - {0}", def.Guid)); }
			if(key.MasterRuleappGuid == ruleAppDef.Guid) { throw new InvalidOperationException(string.Format("The shared Def is bound to the given rule application. It cannot be unshared. Def - {0}", def.Guid)); }

			// make a copy of the definition in the rule app with a new GUID
			if(def.DefType == typeof(RuleApplicationSchemaDef)) {
				// Unsharing a schema requires it to be this app's schema; the copy-with-new-guid
				// is done by RuleAppSchema.
				if(ruleAppDef.SchemaGuid != def.Guid) { throw new InvalidOperationException("Schema def not found in ruleapp."); }
				RuleAppSchema.UnshareSchema(ruleAppDef);
			}
			else {
				RuleRepositoryDefBase derivedInstance = ruleAppDef.LookupItemReturnNull(def.Guid);
				if(derivedInstance == null) { throw new InvalidOperationException("Def not found in ruleapp."); }
				// Only the local copy gets a fresh guid; no server call is made here.
				derivedInstance.Guid = Guid.NewGuid();
			}
		}
		#endregion

		#region RuleApplicationRef Related Calls


		/// <summary>
		/// Gets a RuleApplicationRef with the given identifier, or null if
		/// no such rule app exists in the repository.
		/// </summary>
		/// <param name="ruleAppName">Rule application name.</param>
		public RuleAppRef GetRuleAppRef(string ruleAppName) {
			if(ruleAppName == null) {
				throw new ArgumentNullException("ruleAppName");
			}

			return GetRuleAppRef(ruleAppName, null, null);
		}


		/// <summary>
		/// Gets a RuleApplicationRef with the name given, at the given revision, or
		/// null if no such revision exists.
		/// </summary>
		/// <param name="ruleAppName">Rule application name</param>
		/// <param name="publicRevision">The public revision.</param>
		public RuleAppRef GetRuleAppRef(string ruleAppName, int publicRevision) {
			if(ruleAppName == null) {
				throw new ArgumentNullException("ruleAppName");
			}

			return GetRuleAppRef(ruleAppName, null, publicRevision);
		}

		/// <summary>
		/// Gets a RuleApplicationRef with the guid given and the label specified, or
		/// null if no such rule with the given label exists in the repository.
		/// </summary>
		/// <param name="ruleAppName">Rule application name</param>
		/// <param name="label">The label.</param>
		public RuleAppRef GetRuleAppRef(string ruleAppName, string label) {
			if(ruleAppName == null) {
				throw new ArgumentNullException("ruleAppName");
			}

			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			return GetRuleAppRef(ruleAppName, label, null);
		}

		/// <summary>
		/// Gets a RuleApplicationRef with the given identifier, or null if
		/// no such rule app exists in the repository.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		public RuleAppRef GetRuleAppRef(Guid ruleAppGuid) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return GetRuleAppRef(ruleAppGuid, null, null);
		}

		/// <summary>
		/// Gets a RuleApplicationRef with the guid and revision given, or
		/// null if no such revision exists.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		/// <param name="publicRevision">The public revision.</param>
		public RuleAppRef GetRuleAppRef(Guid ruleAppGuid, int publicRevision) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return GetRuleAppRef(ruleAppGuid, null, publicRevision);
		}

		/// <summary>
		/// Gets a RuleApplicationRef with the guid given and the label specified, or
		/// null if no such rule with the given label exists in the repository.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		/// <param name="label">The label.</param>
		public RuleAppRef GetRuleAppRef(Guid ruleAppGuid, string label) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			if(string.IsNullOrWhiteSpace(label)) {
				throw new ArgumentNullException("label");
			}

			return GetRuleAppRef(ruleAppGuid, label, null);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog at a
		/// particular revision.
		/// </summary>
		/// <param name="ruleAppName">Rule application name</param>
		/// <param name="publicRevision">The public revision.</param>
		public bool DoesRuleAppExist(string ruleAppName, int publicRevision) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}

			return DoesRuleAppExist(ruleAppName, null, publicRevision);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog.
		/// </summary>
		/// <param name="ruleAppName">Rule application name</param>
		public bool DoesRuleAppExist(string ruleAppName) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}

			return DoesRuleAppExist(ruleAppName, null, null);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog.
		/// </summary>
		/// <param name="ruleAppName">Rule application name</param>
		/// <param name="label">The label.</param>
		public bool DoesRuleAppExist(string ruleAppName, string label) {
			if(string.IsNullOrWhiteSpace(ruleAppName)) {
				throw new ArgumentNullException("ruleAppName");
			}
			return DoesRuleAppExist(ruleAppName, label, null);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		public bool DoesRuleAppExist(Guid ruleAppGuid) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return DoesRuleAppExist(ruleAppGuid, null, null);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog at a
		/// particular revision.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		/// <param name="publicRevision">The public revision.</param>
		public bool DoesRuleAppExist(Guid ruleAppGuid, int publicRevision) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return DoesRuleAppExist(ruleAppGuid, null, publicRevision);
		}

		/// <summary>
		/// Gets a value denoting whether or not a given Rule Application exists in the Catalog.
		/// </summary>
		/// <param name="ruleAppGuid">The rule application Guid.</param>
		/// <param name="label">The label.</param>
		public bool DoesRuleAppExist(Guid ruleAppGuid, string label) {
			if(ruleAppGuid == Guid.Empty) {
				throw new ArgumentException("Guid should not be Guid.Empty", "ruleAppGuid");
			}

			return DoesRuleAppExist(ruleAppGuid, label, null);
		}
		

		private bool DoesRuleAppExist(Guid ruleAppGuid, string label, int? publicRevision) {
			bool ruleAppExists = false;

			try {
				
				TrackEvent(EventType.GetInfo, _ => ruleAppExists = _proxy.DoesRuleAppExist(ruleAppGuid, label, publicRevision));
				
			}
			finally {
				LogEvents("DoesRuleAppExist");
			}

			return ruleAppExists;
		}

		private bool DoesRuleAppExist(string ruleAppName, string label, int? publicRevision) {
			bool exists = false;

			try {
				
				TrackEvent(EventType.GetInfo, _ => exists = _proxy.DoesRuleAppExist(ruleAppName, label, publicRevision));
				
			}
			finally {
				// Logged under the name "GetRuleAppRef", although this checks existence.
				LogEvents("GetRuleAppRef");
			}

			return exists;
		}

		private static string GetRuleAppSpecText(string identifier, string label, int? publicRevision) {
			string revStr;
			// A label takes priority over a revision; with neither, the text says latest. Example:
			// label null, revision 3 gives "Revision: 3".
			if(label != null) revStr = "Label: " + label;
			else if(publicRevision.HasValue) revStr = string.Format("Revision: {0}", publicRevision);
			else revStr = "Revision: [Latest]";

			return identifier + ", " + revStr + Environment.NewLine;
		}

		private RuleAppRef GetRuleAppRef(Guid ruleAppGuid, string label, int? publicRevision) {
			try {
				RuleAppRef appRef = null;

				TrackEvent(EventType.GetInfo, _ => appRef = _proxy.GetRuleAppRef(ruleAppGuid, label, publicRevision));
				if(appRef == null) {
					return null;
				}
				
				// An inactive app is turned into an exception, not returned.
				if(!appRef.IsActive) {
					const string message = "This RuleApplication is not active in the catalog.";
					throw new RepositoryServiceException(message);
				}

				return appRef;
			}
			finally {
				string logMsg = GetRuleAppSpecText(string.Format("RuleAppId: {0}", ruleAppGuid), label, publicRevision);
				LogEvents("GetRuleAppRef", logMsg);
			}
		}

		private RuleAppRef GetRuleAppRef(string ruleAppName, string label, int? publicRevision) {
			try {
				RuleAppRef appRef = null;

				TrackEvent(EventType.GetInfo, _ => appRef = _proxy.GetRuleAppRef(ruleAppName, label, publicRevision));
				if(appRef == null) {
					return null;
				}
				
				if(!appRef.IsActive) {
					const string message = "This RuleApplication is not active in the catalog.";
					throw new RepositoryServiceException(message);
				}

				return appRef;
			}
			finally {
				string logMsg = GetRuleAppSpecText("RuleAppName: " + ruleAppName, label, publicRevision);
				LogEvents("GetRuleAppRef", logMsg);
			}
		}

		#endregion

		#region Upgrade and Diagnostic Methods
		/// <summary>
		/// Performs a client-initiated upgrade operation, which checks the version of the RuleApplicationDef XML schema used in the
		/// database versus the one contained in its own code.
		/// </summary>
		/// <returns>A value indicating whether any upgrade was performed on  the catalog.</returns>
		public UpgradeInfo UpgradeRuleAppSchemaVersion() {
			UpgradeInfo ret = null;
			try {
				
				TrackEvent(EventType.GetDefs, _ => ret = _proxy.UpgradeRuleAppSchemaVersion(User));
			}
			finally {
				LogEvents("UpgradeRuleAppSchemaVersion");
			}
			return ret;
		}

		/// <summary>
		/// Gets the status the upgrade operation. If no upgrade is in progress it will return the latest upgrade status.
		/// </summary>
		public UpgradeStatus GetUpgradeStatus() { return _proxy.GetUpgradeStatus(); }

		/// <summary>
		/// Performs a catalog data diagnostic operation, which checks the validity of the catalog.
		/// </summary>
		/// <returns>Diagnostic information in the form of a <see cref="DiagnosticInfo" /> object.</returns>
		public DiagnosticInfo RunDiagnostics() {
			DiagnosticInfo result = null;
			try {
				
				TrackEvent(EventType.GetDefs, _ => result = _proxy.RunDiagnostics(User));
				

				if(result != null && result.IsValid)
					Global.Log.LogInformation(this, "Performed diagnostic check on catalog and found no errors.");
				else
					Global.Log.LogWarning(this, "Performed diagnostic check on catalog and found following errors: " + Environment.NewLine + DiagnosticResult.GetDiagnosticRuleReport(result.DiagnosticResults));
			}
			catch(Exception exception) {
				Global.Log.LogError(this, "Diagnostic check on catalog failed: " + exception.Message);
				throw;
			}
			finally {
				LogEvents("RunDiagnostics");
			}

			return result;
		}

		/// <summary>
		/// Performs a catalog data diagnostic and repair operation, which checks the validity of the catalog and attempts
		/// to fix any errors.
		/// </summary>
		/// <returns>Diagnostic information in the form of a <see cref="DiagnosticInfo" /> object.</returns>
		public DiagnosticInfo RepairCatalog() {
			DiagnosticInfo result = null;
			try {
				
				TrackEvent(EventType.GetDefs, _ => result = _proxy.RepairCatalog(User));

				if(result != null && result.IsValid)
					Global.Log.LogInformation(this, "Performed repair operation on catalog and found no further errors.");
				else
					Global.Log.LogWarning(this, "Performed repair operation on catalog but still found some errors.");
			}
			catch(Exception exc) {
				Global.Log.LogError(this, "Repair operation on catalog failed: " + exc.Message);
				throw;
			}
			finally {
				LogEvents("RepairCatalog");
			}
			
			return result;
		}
		#endregion

		#region Testing/Internal API

		internal ICatalogProxy Proxy {
			get { return _proxy; }
		}
		
#endregion

		#region private

		private void Checkout(RuleApplicationDef ruleapp, List<Def> defRefs, string comment) {
			Def app = Def.FromDefBase(ruleapp);
			var newDefRefs = new List<Def>();
			foreach(Def def in defRefs) {
				RuleRepositoryDefBase rrdb = ruleapp.LookupItem(def.Guid);
				// The schema is not a lookup item, so it is matched through SchemaGuid; guids
				// found nowhere are dropped silently.
				if(rrdb == null && ruleapp.SchemaGuid == def.Guid) {
					newDefRefs.Add(Def.CreateForRuleApplicationSchema(ruleapp.SchemaGuid, ruleapp.SchemaRevision));
				}
				else if(rrdb != null) {
					newDefRefs.Add(Def.FromDefBase(rrdb));
				}
			}

			// Replaces defRefs with the server's reply, so the revisions applied below come from
			// the server.
			TrackEvent(EventType.OtherServerCalls, _ => defRefs = _proxy.Checkout(comment, app, newDefRefs, CheckoutType.DefChange));

			// update the in-memory ruleapp
			Def.UpdateRevisionsIxbeLixApp(ruleapp, defRefs, false);
			
			// reset the "original" content code, since we just checked out the RuleApplication
			// itself, which bumps its revision number.
			ruleapp.SetOriginalContentCode();
		}

		/// <summary>
		/// Upgrade warnings are logged and the upgraded app is returned; only an Essential issue
		/// rethrows, and it goes out through the timing wrapper.
		/// </summary>
		private RuleApplicationDef ToRuleapp(DefXml defxml) {
			
			RuleApplicationDef ruleapp = null;

			TrackEvent(EventType.Serialization, delegate
			                               	{
			                               		try {
			                               			ruleapp = DefXml.ToDef(defxml) as RuleApplicationDef;
			                               		}
			                               		catch(RuleAppUpgraderException upgraderIssue) {
			                               			Global.Log.LogWarning(this, upgraderIssue.Message + Environment.NewLine + Utility.StringArrayToNewlineDelimitedString(upgraderIssue.UpgraderWarnings));
			                               			ruleapp = upgraderIssue.UpgradedRuleApp;
			                               			if(upgraderIssue.Essential) { throw; }
			                               		}
			                               	});
			return ruleapp;
		}

		private RuleRepositoryDefBase ToDef(DefXml defxml) {
			
			RuleRepositoryDefBase def = null;
			TrackEvent(EventType.Serialization, delegate { def = DefXml.ToDef(defxml); });

			return def;
		}

		private enum EventType {GetDefs, GetInfo, OtherServerCalls, Serialization}

		/// <summary>
		/// Runs the action synchronously and times it into the stats bucket for its type; the
		/// action always receives null.
		/// </summary>
		private void TrackEvent(EventType eventType, Action<object> action) {
			if(action == null) {
				throw new ArgumentNullException("action");
			}

			ExecStatInfo eventTimeStats = null;
			switch(eventType) {
				case EventType.GetDefs:
					eventTimeStats = AggExecStats.GetTime;
					break;
				case EventType.GetInfo:
					eventTimeStats = AggExecStats.GetInfoTime;
					break;
				case EventType.Serialization:
					eventTimeStats = AggExecStats.DefSerializationTime;
					break;
				case EventType.OtherServerCalls:
					eventTimeStats = AggExecStats.OtherServiceCallTime;
					break;
			}

			// All enum values are mapped above; a new EventType without a case would make the
			// action silently not run.
			if(eventTimeStats != null) {
				eventTimeStats.RecordDuration(() => action(null));
			}
		}

		private void LogEvents(string operation, string ruleAppSpec = "") {
			if(string.IsNullOrEmpty(operation)) {
				throw new ArgumentNullException("operation");
			}

			string backgroundCompileText = _backgroundCompileEnabled.HasValue
				? string.Format("Is Background Compilation: {0} (Configured: {1})\r\n", _backgroundCompileEnabled.Value, _backgroundCompileConfigured)
				: string.Empty;
			string sessionText = _ruleSessionId == Guid.Empty ? string.Empty : string.Format("SessionId: {0}\r\n", _ruleSessionId);
			// Reports running totals for the connection, not figures for this call alone.
			string report = operation + " [RequestId = " + ServiceUtil.GuidToString(_proxy.LastRequestId) + "]: Stats report:\r\n\r\n"
				+ ruleAppSpec + sessionText + AggExecStats.GetRunningTotalAllReport() + backgroundCompileText;

			Global.Log.LogInformation(this, report);
		}
		#endregion
	}
}
