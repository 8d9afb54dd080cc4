/*
 * Declares the internal catalog operations in terms of Def, DefXml, Identifier and Guid values
 * rather than RuleApplicationDef and user, group or role objects. Many members mirror
 * IRuleCatalogConnection but fold several of its overloads into one signature, such as
 * DoesRuleAppExist and GetRuleAppRef, which take both a label and a nullable revision. Several
 * calls take the requesting RuleServiceUser as an argument even though ServiceUser is also
 * exposed. The interface extends IDisposable, so whoever owns an instance is responsible for
 * disposing it.
 */
namespace IxbeLix.Repository.Client
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.ConstrainedExecution;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Xml.Serialization;
	using IxbeLix.Repository.SchemaOperations;
	using IxbeLix.Security;
	using Service;
	using Service.Data;

	internal interface ICatalogProxy : IDisposable
	{
		Guid LastRequestId { get; }

		TimeSpan OperationTimeout { get; set; }

		RuleServiceUser ServiceUser { get; }

		RuleGroup AddGroup(string groupName);

		void AddGroupToRole(Identifier groupId, Identifier roleId);

		/// <summary>
		/// Takes the same arguments as AddUser; IRuleCatalogConnection exposes only AddUser.
		/// </summary>
		RuleUser AddHashedUser(string username, string password);

		RuleUserRole AddRole(string roleName);

		RuleUser AddUser(string username, string password);

		void AddUserToRole(Identifier userId, Identifier roleId);

		/// <summary>
		/// The label comes first here, while IRuleCatalogConnection.ApplyLabel takes the app first,
		/// so keep the argument order straight when passing values between the two.
		/// </summary>
		void ApplyLabel(string label, IxbeLix.Repository.Service.Data.Def app);

		/// <summary>
		/// This overload and the one below, which adds a revision, match the two connection
		/// RemoveLabel overloads, again with the label moved to the front.
		/// </summary>
		void RemoveLabel(string label, Guid ruleAppGuid);

		void RemoveLabel(string label, Guid ruleAppGuid, int revision);

		/// <summary>
		/// Returns the checked-in app as DefXml and hands back reGuids as an out dictionary from
		/// Guid to Guid, the same shape Save returns.
		/// </summary>
		DefXml Checkin(string comment, IxbeLix.Repository.Service.Data.Def app, RuleAppMetadata metadata, List<Def> defs, out IDictionary<Guid, Guid> reGuids);

		/// <summary>
		/// lockType should be one of CheckoutType's named values, 1 or 2; that enum has no zero
		/// member, so default(CheckoutType) names neither.
		/// </summary>
		List<Def> Checkout(string comment, IxbeLix.Repository.Service.Data.Def app, List<Def> defs, CheckoutType lockType);

		void CreateLabel(string label, string comment);

		/// <summary>
		/// Sharing is a bool here, while the connection uses DefSharingBehavior (Share = 1, None =
		/// 2), so that enum has to become a bool before this call.
		/// </summary>
		DefXml CreateRuleApp(Guid appId, string comments, RuleAppMetadata metadata, bool shareExistingDefs);

		void DeleteAllRuleAppRevisions(Guid appGuid);

		DefXml DeleteLatestRuleAppRevision(Guid appGuid);

		void DeletePreviousRuleAppRevisions(Guid appGuid, int maxRevisionToKeep);

		/// <summary>
		/// userId is a plain int here, while the user calls below identify users by Identifier.
		/// </summary>
		void DeleteWorkspaceRevision(Guid appGuid, int userId);

		bool DoesGroupExist(Identifier groupId);

		bool DoesGroupNameExist(string groupName);

		bool DoesRoleExist(Identifier roleId);

		bool DoesRoleNameExist(string roleName);

		/// <summary>
		/// A nullable publicRevision lets this signature stand in for both the label overloads and
		/// the revision overloads of the connection's DoesRuleAppExist.
		/// </summary>
		bool DoesRuleAppExist(string appName, string label, int? publicRevision);

		bool DoesRuleAppExist(Guid appGuid, string label, int? publicRevision);

		bool DoesUserExist(Identifier userId);

		bool DoesUserHavePermissions(Identifier userId, RuleUserRolePermissions permissions);

		bool DoesUserNameExist(string userName);

		RuleGroup[] GetAllGroups(bool includeInactive);

		/// <summary>
		/// Returns a plain Dictionary where the connection returns ResultMap, and takes the
		/// requesting user explicitly.
		/// </summary>
		Dictionary<LabelInfo, List<DefInfo>> GetAllLabels(RuleServiceUser requestingUser);

		RuleUserRole[] GetAllRoles(RuleServiceUser requestingUser);

		List<DefInfo> GetAllRuleApps(RuleServiceUser requestingUser);

		Dictionary<DefInfo, List<DefInfo>> GetAllShareableDefs(RuleServiceUser requestingUser);

		RuleUser[] GetAllUsers(bool includeInactive);

		CatalogInfo GetCatalogInformation();

		CatalogInfo UpdateCatalogInformation(UpdateCatalogInformation updateCatalogInformation);

		List<CheckoutInfo> GetCheckedOutDefs(bool forAllUsers);

		Dictionary<int, CheckinInfo> GetCheckinHistoryForDef(Guid defGuid);

		string GetConfigParam(string paramName);

		IxbeLix.Repository.Service.Data.DefXml GetDef(IxbeLix.Repository.Service.Data.Def def);

		List<DefInfo> GetDefInfos(ICollection<IxbeLix.Repository.Service.Data.Def> defs);

		List<DefInfo> GetDefsForLabel(string label);

		RuleApplicationDefInfo GetDefsForRuleApp(IxbeLix.Repository.Service.Data.Def app);

		List<DefXml> GetDefsForRuleAppSchema(IxbeLix.Repository.Service.Data.Def schema);

		RuleUserRole[] GetExplicitRolesForUser(Identifier userId);

		RuleGroup GetGroup(Identifier groupId);

		RuleGroup GetGroupByName(string groupname);

		RuleGroup[] GetGroups(Identifier[] userIds);

		RuleGroup[] GetGroupsInRole(Identifier roleId);

		Dictionary<Def, List<LabelInfo>> GetLabelsForDef(Guid defGuid);

		List<DefXml> GetLatestDefRevisions(ICollection<Guid> defGuids);

		List<DefXml> GetLatestDefRevisions(IxbeLix.Repository.Service.Data.Def app, ICollection<Guid> defGuids);

		DefXml GetLatestRuleAppRevision(string ruleappName);

		DefXml GetLatestRuleAppRevision(Guid appId);

		int GetMaxItemsInObjectGraph();

		IProviderProperties GetProviderProperties(ProviderType providerType);

		RuleUserRole GetRole(Identifier roleId);

		RuleUserRole GetRoleByName(string name);

		RuleGroupRole[] GetRolesForGroup(Identifier groupId);

		RuleUserRole[] GetRolesForUser(Identifier userId);

		DefXml GetRuleApp(IxbeLix.Repository.Service.Data.Def app);

		DefXml GetRuleAppByLabel(Guid appId, string label);

		/// <summary>
		/// Uses the same label plus nullable revision shape as DoesRuleAppExist, which can express
		/// all six GetRuleAppRef overloads on the connection.
		/// </summary>
		RuleAppRef GetRuleAppRef(string appName, string label, int? publicRevision);

		RuleAppRef GetRuleAppRef(Guid appGuid, string label, int? publicRevision);

		/// <summary>
		/// Delivers five results through out parameters in a single call: app info, def infos,
		/// checked-out defs keyed by Guid, refreshed defs and schema Guids. C# requires the callee
		/// to assign every out value, so callers need not initialise them.
		/// </summary>
		void GetRuleAppRefreshInfo(IxbeLix.Repository.Service.Data.Def app, IxbeLix.Repository.Service.Data.Def schema, List<IxbeLix.Repository.Service.Data.Def> clientRefreshedDefs, bool allUsers, out RuleAppInfo appInfo, out RuleApplicationDefInfo defInfos, out IDictionary<Guid, DefInfo> checkedOutDefs, out IEnumerable<IxbeLix.Repository.Service.Data.Def> refreshedDefs, out IEnumerable<Guid> schemaGuids);

		List<RuleAppInfo> GetRuleAppSummary(bool includeCheckoutsForAllUsers);

		SchemaSharingInfo GetSchemaSharingInfo(IxbeLix.Repository.Service.Data.Def schema);

		RepositoryServiceServerAggExecStats GetLastServiceStats(RuleServiceUser requestingUser);

		RuleServiceUser GetServiceUser(string username, string password);

		DefXml GetSpecificDefRevision(Guid defGuid, int publicRevision);

		DefXml GetSpecificRuleAppRevision(Guid appId, int publicRevision);

		/// <summary>
		/// Takes a list of shared defs in addition to the app; the connection version takes only
		/// the RuleApplicationDef.
		/// </summary>
		StaleDefInfo GetStaleDefsForRuleApp(IxbeLix.Repository.Service.Data.Def app, List<IxbeLix.Repository.Service.Data.Def> sharedDefs);

		RuleUser GetUser(Identifier userId);

		RuleUser GetUserByName(string username);


		RuleUser GetUserByEmail(string emailAddress);

		RuleUser[] GetUsers(Identifier[] userIds);

		RuleUser[] GetUsersInRole(Identifier roleId);

		bool IsUserInRole(Identifier userId, Identifier roleId);

		DefXml OverwriteRuleApp(Guid targetAppGuid, bool checkin, string comment, RuleAppMetadata metadata);

		void Ping();

		DefXml PromoteRuleApp(IxbeLix.Repository.Service.Data.Def app, string description, string comment, RuleAppMetadata metadata);

		/// <summary>
		/// RemoveGroup, RemoveRole and RemoveUser return bool here, while their connection
		/// counterparts return void.
		/// </summary>
		bool RemoveGroup(Identifier groupId);

		void RemoveGroupFromRole(Identifier groupId, Identifier roleId);

		bool RemoveRole(Identifier roleId);

		bool RemoveUser(Identifier userId);

		void RemoveUserFromRole(Identifier userId, Identifier roleId);

		void RenameLabel(string oldLabel, string newLabel);

		DiagnosticInfo RepairCatalog(RuleServiceUser requestingUser);

		DiagnosticInfo RunDiagnostics(RuleServiceUser requestingUser);

		/// <summary>
		/// Takes both the app Def and a ruleApp string, fills reGuids as Checkin does, and places
		/// forceOverwrite after the out parameter.
		/// </summary>
		IxbeLix.Repository.Service.Data.DefXml Save(IxbeLix.Repository.Service.Data.Def app, string ruleApp, RuleAppMetadata metadata, out IDictionary<Guid, Guid> reGuids, bool forceOverwrite);

		SearchResult Search(List<SearchParameters> criteria, SearchChaining chaining, bool caseSensitive, ManagedElementFilterType filter, int resultLimit);

		ADSearchResults SearchActiveDirectory(ADSearchCriteria criteria);

		void SetConfigParam(string paramName, string paramValue);

		void SetDeprecatedFlagForDef(Guid defGuid, bool isDeprecated);

		void SetIsActiveFlagForRuleApp(Guid appGuid, bool isActive);

		/// <summary>
		/// Spelled SetMasterRuleappForDef here but SetMasterRuleAppForDef on the connection;
		/// masterAppGuid is nullable in both.
		/// </summary>
		void SetMasterRuleappForDef(Guid defGuid, Guid? masterAppGuid);

		void SetNewDefsShareableFlagForRuleApp(Guid appGuid, bool newDefsShareable);

		void SetShareableFlagForDef(Guid defGuid, bool isShareable);

		void SetUserPassword(Identifier userId, string password);

		/// <summary>
		/// Identifies the set by a long checkoutId, where the connection passes a CheckoutInfo.
		/// </summary>
		IxbeLix.Repository.Service.Data.DefXml UndoCheckoutSet(IxbeLix.Repository.Service.Data.Def app, RuleApplicationDef ruleapp, long checkoutId, bool allowAnyUser);

		/// <summary>
		/// Takes both the app Def and the RuleApplicationDef, along with the list of defs to undo.
		/// </summary>
		IxbeLix.Repository.Service.Data.DefXml UndoDefCheckouts(IxbeLix.Repository.Service.Data.Def app, RuleApplicationDef ruleapp, List<IxbeLix.Repository.Service.Data.Def> defs, bool allowAnyUser);

		IxbeLix.Repository.Service.Data.DefXml UndoRuleAppCheckout(IxbeLix.Repository.Service.Data.Def app, bool allowAnyUser);

		void UpdateGroup(RuleGroup group);

		void UpdateRole(RuleUserRole role);

		/// <summary>
		/// Takes metadata and a long savedDataSessionToken besides the stale defs; none of the
		/// connection's UpdateStaleDefsIxbeLixApp overloads accept either.
		/// </summary>
		DefXml UpdateStaleDefs(IxbeLix.Repository.Service.Data.Def app, RuleAppMetadata metadata, List<IxbeLix.Repository.Service.Data.Def> staleDefs, long savedDataSessionToken);

		void UpdateUser(RuleUser user);

		/// <summary>
		/// Takes the requesting user here, while the connection version takes no arguments.
		/// </summary>
		UpgradeInfo UpgradeRuleAppSchemaVersion(RuleServiceUser requestingUser);

		UpgradeStatus GetUpgradeStatus();

		/// <summary>
		/// Validates that the current user has permission to create/modify all of the elements contained in the RuleApp.
		/// </summary>
		/// <returns>RuleApplicationValidationErrorCollection</returns>
		RuleApplicationValidationErrorCollection ValidatePermissions(RuleApplicationDef ruleApp);
	}
}
