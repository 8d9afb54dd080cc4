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

		public RuleUserResponse AddHashedUser(AddUserRequest request)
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

		public BooleanResponse DoesUserNameExist(DoesUserNameExistRequest request)
		{
			throw Unserved();
		}

		public BooleanResponse DoesGroupNameExist(DoesGroupNameExistRequest request)
		{
			throw Unserved();
		}

		public RuleUserRoleResponse GetRole(GetRoleRequest request)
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
