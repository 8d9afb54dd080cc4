/*
 * Declares the WCF service contract for operations shared by repository endpoints: catalog
 * information, configuration parameters, and management of users, groups, roles and permissions.
 * ICatalogServiceContract inherits it, so a catalog endpoint exposes all of these alongside its
 * own operations. Each call takes one request object and returns one response object, except
 * GetMaxItemsInObjectGraph, which takes none. The interface holds no state and fixes no call
 * order.
 */
using System.ServiceModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Service.Responses;
using IxbeLix.Repository.Service.Requests;
namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// The namespace matches the one on ICatalogServiceContract; changing it changes the XML
	/// namespace of this contract's messages and breaks clients built against the current one.
	/// </summary>
	[ServiceContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public interface IRepositoryServiceContractCommon
	{

		#region General

		/// <summary>
		/// The only parameterless operation here, with its value returned as text in a
		/// StringResponse. Like every operation in this contract, it lists ServiceFault as a fault
		/// contract, so the service can throw FaultException&lt;ServiceFault&gt; and clients
		/// receive that typed fault rather than a generic one.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		StringResponse GetMaxItemsInObjectGraph();

		/// <summary>
		/// Read and update both return CatalogInfoResponse, so an update hands back catalog
		/// information in the same shape a read does.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CatalogInfoResponse GetCatalogInformation(GetCatalogInformationRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CatalogInfoResponse UpdateCatalogInformation(UpdateCatalogInformationRequest request);

		#endregion
		#region Config
		/// <summary>
		/// Config values travel as strings in this pair; the setter reports through a
		/// BooleanResponse rather than echoing the stored value.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		StringResponse GetConfigParam(GetConfigParamRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse SetConfigParam(SetConfigParamRequest request);
		#endregion

		#region Authentication/Permissions/User Management APIs

		/// <summary>
		/// Creation calls return the created role, user or group in a typed response, while the
		/// membership, update and removal calls below return only a BooleanResponse.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRoleResponse AddRole(AddRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserResponse AddUser(AddUserRequest request);

		/// <summary>
		/// Shares AddUserRequest and RuleUserResponse with AddUser, so the two differ only in which
		/// operation the client invokes, not in message shape.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserResponse AddHashedUser(AddUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupResponse AddGroup(AddGroupRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse AddUserToRole(AddUserToRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse AddGroupToRole(AddGroupToRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesRoleExist(DoesRoleExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesRoleNameExist(DoesRoleNameExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesUserExist(DoesUserExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesGroupExist(DoesGroupExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesUserHavePermissions(DoesUserHavePermissionsRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesUserNameExist(DoesUserNameExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse DoesGroupNameExist(DoesGroupNameExistRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRolesResponse GetAllRoles(GetAllRolesRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUsersResponse GetAllUsers(GetAllUsersRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupsResponse GetAllGroups(GetAllGroupsRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRoleResponse GetRole(GetRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRoleResponse GetRoleByName(GetRoleByNameRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRolesResponse GetRolesForUser(GetRolesForUserRequest request);

		/// <summary>
		/// Uses the same request and response types as GetRolesForUser, so a client tells the two
		/// apart only by the operation it calls.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserRolesResponse GetExplicitRolesForUser(GetRolesForUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupRolesResponse GetRolesForGroup(GetRolesForGroupRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleServiceUserResponse GetServiceUser(GetServiceUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserResponse GetUser(GetUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupResponse GetGroup(GetGroupRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserResponse GetUserByName(GetUserByNameRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUserResponse GetUserByEmail(GetUserByEmailRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupResponse GetGroupByName(GetGroupByNameRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUsersResponse GetUsers(GetUsersRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupsResponse GetGroups(GetGroupsRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleUsersResponse GetUsersInRole(GetUsersInRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RuleGroupsResponse GetGroupsInRole(GetGroupsInRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse IsUserInRole(IsUserInRoleRequest request);

		/// <summary>
		/// Removals report through BooleanResponse and match AddRole, AddUser, AddGroup and the two
		/// role-membership adds; AddHashedUser has no separate removal.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse RemoveRole(RemoveRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse RemoveUser(RemoveUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse RemoveGroup(RemoveGroupRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse RemoveUserFromRole(RemoveUserFromRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse RemoveGroupFromRole(RemoveGroupFromRoleRequest request);

		/// <summary>
		/// Password changes go through this operation with its own request type, apart from
		/// UpdateUser.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse SetUserPassword(SetUserPasswordRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse UpdateRole(UpdateRoleRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse UpdateUser(UpdateUserRequest request);

		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		BooleanResponse UpdateGroup(UpdateGroupRequest request);

		/// <summary>
		/// Unlike the yes-or-no checks such as DoesUserHavePermissions, this returns a
		/// ValidationErrorsResponse, so a caller gets validation errors back instead of a single
		/// flag.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		ValidationErrorsResponse ValidatePermissions(ValidatePermissionsRequest request);

		/// <summary>
		/// Any operation added to this contract needs OperationContract to be exposed and the
		/// ServiceFault fault contract to send typed faults like the rest.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		ProviderPropertiesResponse GetProviderProperties(GetProviderPropertiesRequest request);
		#endregion
	}
}
