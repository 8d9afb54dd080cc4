// Stand-in for the rule catalog server (see README): the operations of the catalog contract that the
// stand-in does not serve; each answers with a fault that says so.
using System;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
using IxbeLix.Repository.Service.Requests;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		private static FaultException<ServiceFault> Unserved([CallerMemberName] string operation = null)
		{
			var ex = new NotSupportedException("The stand-in catalog does not serve " + operation + ".");
			return new FaultException<ServiceFault>(new ServiceFault(ex), ex.Message);
		}

		public BooleanResponse SetConfigParam(SetConfigParamRequest request)
		{
			throw Unserved();
		}

		public RuleUserRoleResponse AddRole(AddRoleRequest request)
		{
			throw Unserved();
		}

		public RuleUserResponse AddUser(AddUserRequest request)
		{
			throw Unserved();
		}

		public RuleUserResponse AddHashedUser(AddUserRequest request)
		{
			throw Unserved();
		}

		public RuleGroupResponse AddGroup(AddGroupRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse AddUserToRole(AddUserToRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse AddGroupToRole(AddGroupToRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesRoleExist(DoesRoleExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesRoleNameExist(DoesRoleNameExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesUserExist(DoesUserExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesGroupExist(DoesGroupExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesUserHavePermissions(DoesUserHavePermissionsRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesUserNameExist(DoesUserNameExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesGroupNameExist(DoesGroupNameExistRequest request)
		{
			throw Unserved();
		}

		public RuleUserRolesResponse GetAllRoles(GetAllRolesRequest request)
		{
			throw Unserved();
		}

		public RuleUsersResponse GetAllUsers(GetAllUsersRequest request)
		{
			throw Unserved();
		}

		public RuleGroupsResponse GetAllGroups(GetAllGroupsRequest request)
		{
			throw Unserved();
		}

		public RuleUserRoleResponse GetRole(GetRoleRequest request)
		{
			throw Unserved();
		}

		public RuleUserRoleResponse GetRoleByName(GetRoleByNameRequest request)
		{
			throw Unserved();
		}

		public RuleUserRolesResponse GetRolesForUser(GetRolesForUserRequest request)
		{
			throw Unserved();
		}

		public RuleUserRolesResponse GetExplicitRolesForUser(GetRolesForUserRequest request)
		{
			throw Unserved();
		}

		public RuleGroupRolesResponse GetRolesForGroup(GetRolesForGroupRequest request)
		{
			throw Unserved();
		}

		public RuleUserResponse GetUser(GetUserRequest request)
		{
			throw Unserved();
		}

		public RuleGroupResponse GetGroup(GetGroupRequest request)
		{
			throw Unserved();
		}

		public RuleUserResponse GetUserByEmail(GetUserByEmailRequest request)
		{
			throw Unserved();
		}

		public RuleGroupResponse GetGroupByName(GetGroupByNameRequest request)
		{
			throw Unserved();
		}

		public RuleUsersResponse GetUsers(GetUsersRequest request)
		{
			throw Unserved();
		}

		public RuleGroupsResponse GetGroups(GetGroupsRequest request)
		{
			throw Unserved();
		}

		public RuleUsersResponse GetUsersInRole(GetUsersInRoleRequest request)
		{
			throw Unserved();
		}

		public RuleGroupsResponse GetGroupsInRole(GetGroupsInRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse IsUserInRole(IsUserInRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse RemoveRole(RemoveRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse RemoveUser(RemoveUserRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse RemoveGroup(RemoveGroupRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse RemoveUserFromRole(RemoveUserFromRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse RemoveGroupFromRole(RemoveGroupFromRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse SetUserPassword(SetUserPasswordRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse UpdateRole(UpdateRoleRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse UpdateUser(UpdateUserRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse UpdateGroup(UpdateGroupRequest request)
		{
			throw Unserved();
		}

		public ValidationErrorsResponse ValidatePermissions(ValidatePermissionsRequest request)
		{
			throw Unserved();
		}

		public DeleteWorkspaceResponse DeleteWorkspace(DeleteWorkspaceRequest request)
		{
			throw Unserved();
		}

		public GetRefreshedDefsForRuleAppResponse GetRefreshedDefsForRuleApp(GetRefreshedDefsForRuleAppRequest request)
		{
			throw Unserved();
		}

		public GetRuleAppRefreshInfoResponse GetRuleAppRefreshInfo(GetRuleAppRefreshInfoRequest request)
		{
			throw Unserved();
		}
	}
}
