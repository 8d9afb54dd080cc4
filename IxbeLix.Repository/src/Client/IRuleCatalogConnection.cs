namespace IxbeLix.Repository.Client
{
	using System;
	using System.Collections.Generic;
	using IxbeLix.Repository.SchemaOperations;
	using IxbeLix.Security;
	using Service;
	using Service.Data;

	/// <summary>
	/// Interface that defines and enforces standard IxbeLix Rule Catalog Operations
	/// </summary>
	public interface IRuleCatalogConnection : IDisposable
	{
		/// <summary>
		/// These are running statistics for calls made from this client.
		/// </summary>
		RepositoryServiceClientAggExecStats AggExecStats { get; }

		/// <summary>
		/// Gets the collection of Rule Catalog roles that are defined for the current user.  The roles define the permissions the 
		/// user has in disk and LDAP catalogs.
		/// </summary>
		RuleUserRole[] Roles { get; }

		/// <summary>
		/// These are server-side statistics last reported by the catalog service.
		/// </summary>
		RepositoryServiceServerAggExecStats ServiceAggExecStats { get; }

		/// <summary>
		/// This is the address of the catalog service this connection talks to.
		/// </summary>
		string ServiceUri { get; }

		/// <summary>
		/// Gets or sets the maximum amount of time that can be taken to perform various operations in the catalog.
		/// It is important to understand that the catalog is designed to offer a high degree of concurrency.  It is
		/// possible that a particular executing command could be waiting for another command to release resources in the catalog.
		/// Catalog commands should balance the indefinite wait against the user-experience of waiting for requests to 
		/// return.  The developer should balance the large number of clients against the acceptable wait 
		/// times of the application.  There are no hard and fast rules for suggesting an appropriate time.  The default
		/// value is 30 seconds.
		/// </summary>
		TimeSpan Timeout { get; set; }

		/// <summary>
		/// When true, the connection authenticates with Windows identity instead of a username and
		/// password.
		/// </summary>
		bool UseIntegratedSecurity { get; }

		/// <summary>
		/// Gets the user associated with this connection.
		/// </summary>
		RuleServiceUser User { get; }

		/// <summary>
		/// Adds a new user group
		/// </summary>
		/// <param name="groupName">name for group</param>
		/// <returns>RuleGroup</returns>
		RuleGroup AddGroup(string groupName);

		/// <summary>
		/// Adds a user group to a user role
		/// </summary>
		/// <param name="group">user group</param>
		/// <param name="role">user role</param>
		void AddGroupToRole(RuleGroup group, RuleUserRole role);

		/// <summary>
		/// Adds multiple permissions to a user role
		/// </summary>
		/// <param name="permissions">permissions</param>
		/// <param name="role">user role</param>
		void AddPermissionsToRole(RuleUserRolePermissions[] permissions, RuleUserRole role);

		/// <summary>
		/// Adds a user role
		/// </summary>
		/// <param name="roleName">user role name</param>
		/// <returns>RuleUserRole</returns>
		RuleUserRole AddRole(string roleName);

		/// <summary>
		/// Adds user roles to a single permission
		/// </summary>
		/// <param name="roles">user roles</param>
		/// <param name="permission">permission</param>
		void AddRolesToPermission(RuleUserRole[] roles, RuleUserRolePermissions permission);

		/// <summary>
		/// Adds a new user
		/// </summary>
		/// <param name="username">user name</param>
		/// <param name="password">password</param>
		/// <returns>RuleUser</returns>
		RuleUser AddUser(string username, string password);

		/// <summary>
		/// Adds a user to a user role
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="role">user role</param>
		void AddUserToRole(RuleUser user, RuleUserRole role);

		/// <summary>
		/// Applies the specified label to the specified rule application
		/// </summary>
		/// <param name="ruleAppDef">The in-memory instance of the rule application to label</param>
		/// <param name="label">The label to apply</param>
		void ApplyLabel(RuleApplicationDef ruleAppDef, string label);

		/// <summary>
		/// Applies a new label to the specified rule application
		/// </summary>
		/// <param name="app">last-used app instance</param>
		/// <param name="label">label name</param>
		void ApplyLabel(Def app, string label);

		/// <summary>
		/// Removes label from the latest rule app revision
		/// </summary>
		/// <param name="ruleAppGuid">rule app guid</param>
		/// <param name="label">label to remove</param>
		void RemoveLabel(Guid ruleAppGuid, string label);

		/// <summary>
		/// Removes label from rule app by revision
		/// </summary>
		/// <param name="ruleAppGuid">rule app guid</param>
		/// <param name="revision">revision to remove label from</param>
		/// <param name="label">label to remove</param>
		void RemoveLabel(Guid ruleAppGuid, int revision, string label);


		/// <summary>
		/// Checks in the specified Rule Application Definition.
		/// </summary>
		/// <param name="ruleAppDef">The fully-qualified Rule Application Definition to check in</param>
		/// <param name="comments">Optional comments to store with the checked ixbeLix Application Definition</param>
		/// <returns>
		/// The Check-Out operation can change the name of the definition.  If this occurs, this method returns a new RuleApplication
		/// with updated properties.
		/// </returns>
		RuleApplicationDef Checkin(RuleApplicationDef ruleAppDef, string comments);

		/// <summary>
		/// Checks out the specified Rule Repository definition (EntityDef, RuleSetDef, VocabularyDef, or RuleAppDef)
		/// </summary>
		/// <param name="ruleAppDef">The owning Rule Application</param>
		/// <param name="def">The fully-qualified definition to check out</param>
		/// <param name="comments">Optional comments to store with the check out</param>
		void CheckoutDef(RuleApplicationDef ruleAppDef, RuleRepositoryDefBase def, string comments);

		/// <summary>
		/// Checks out the specified collection of Definitions
		/// </summary>
		/// <param name="ruleAppDef">The owning Rule Application</param>
		/// <param name="defs">The collection of definitions to check out</param>
		/// <param name="comments">Optional comments to store with the check out</param>
		void CheckoutDefs(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defs, string comments);

		/// <summary>
		/// Checks out a Rule Application
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application to check out</param>
		/// <param name="recursive">Specify true to also check out any shared Definition contained by the Rule Application; false otherwise</param>
		/// <param name="comments">Optional comments to store with the check out</param>
		void CheckoutRuleApplication(RuleApplicationDef ruleAppDef, bool recursive, string comments);

		/// <summary>
		/// Checks out the specified Rule Application and shared Schema Definition.  This is a shortcut method for
		/// invoking the CheckoutRuleApplication and CheckoutDef methods separately.
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application to check out</param>
		/// <param name="comment">Optional comments to store with the check out</param>
		void CheckoutRuleApplicationAndSchema(RuleApplicationDef ruleAppDef, string comment);

		/// <summary>
		/// Creates a label to apply to specify application revisions
		/// </summary>
		/// <param name="label">name of label</param>
		/// <param name="comments">optional comments</param>
		void CreateLabel(string label, string comments);

		/// <summary>
		/// Creates a new rule application in the catalog
		/// </summary>
		/// <param name="ruleAppDef">The new Rule Application to create</param>
		/// <param name="comments">Optional comments to store with the Rule Application</param>
		/// <returns>An in-memory copy of the newly-created Rule Application from the catalog</returns>
		RuleApplicationDef CreateRuleApplication(RuleApplicationDef ruleAppDef, string comments);

		/// <summary>
		/// Creates a new rule application in the catalog
		/// </summary>
		/// <param name="ruleAppDef">The new Rule Application to create</param>
		/// <param name="comments">Optional comments to store with the Rule Application</param>
		/// <param name="shareExistingDefs">Indicates if an existing Definition should remain shared, or should be marked as unshared during the application creation</param>
		/// <returns>An in-memory copy of the newly-created Rule Application from the catalog</returns>
		RuleApplicationDef CreateRuleApplication(RuleApplicationDef ruleAppDef, string comments, DefSharingBehavior shareExistingDefs);

		/// <summary>
		/// Deletes ALL revisions of a rule application
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application that is to be deleted</param>
		void DeleteAllRuleAppRevisions(string ruleAppName);

		/// <summary>
		/// Deletes ALL revisions of a rule application
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application that is to be deleted</param>
		void DeleteAllRuleAppRevisions(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Deletes ALL revisions of a rule application
		/// </summary>
		/// <param name="ruleAppGuid">The GUID of the rule application to be deleted</param>
		void DeleteAllRuleAppRevisions(Guid ruleAppGuid);

		/// <summary>
		/// Deletes the latest rule application revision
		/// </summary>
		/// <param name="ruleAppName">The name of the rule application to from which the latest revision must be deleted</param>
		/// <returns>The return value gives the result after the last Revision has been deleted</returns>
		RuleApplicationDef DeleteLatestRuleAppRevision(string ruleAppName);

		/// <summary>
		/// Deletes the latest rule application revision
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application from which the latest Revision must be deleted</param>
		/// <returns>The return value gives the result after the last Revision has been deleted</returns>
		RuleApplicationDef DeleteLatestRuleAppRevision(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Deletes the latest rule application revision
		/// </summary>
		/// <param name="ruleAppGuid">The Rule Application GUID from which the latest Revision must be deleted</param>
		/// <returns>The return value gives the result after the last Revision has been deleted</returns>
		RuleApplicationDef DeleteLatestRuleAppRevision(Guid ruleAppGuid);

		/// <summary>
		/// Deletes rule application revisions up to the maximum specified
		/// </summary>
		/// <param name="ruleAppName">name of rule application</param>
		/// <param name="maxRevisionToKeep">max number of revisions to keep</param>
		void DeletePreviousRuleAppRevisions(string ruleAppName, int maxRevisionToKeep);

		/// <summary>
		/// Deletes rule application revision up to the maximum specified
		/// </summary>
		/// <param name="ruleAppDef">rule application instance</param>
		/// <param name="maxRevisionToKeep">max number of revisions to keep</param>
		void DeletePreviousRuleAppRevisions(RuleApplicationDef ruleAppDef, int maxRevisionToKeep);

		/// <summary>
		/// The Guid overload of DeletePreviousRuleAppRevisions. Revisions above maxRevisionToKeep
		/// are kept.
		/// </summary>
		void DeletePreviousRuleAppRevisions(Guid ruleAppGuid, int maxRevisionToKeep);

		/// <summary>
		/// Deletes a workspace revision of the rule application
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application with the workspace</param>
		/// <param name="userId">user id of the user who deleted the checkout</param>
		void DeleteWorkspaceRevision(Guid ruleAppGuid, int userId);

		/// <summary>
		/// Checks if the specified label exists
		/// </summary>
		/// <param name="label">label to check for</param>
		bool DoesLabelExist(string label);

		/// <summary>
		/// Verifies if the provider supports password
		/// </summary>
		bool DoesProviderSupportSetPassword();

		/// <summary>
		/// Checks if the specified rule application exists by name
		/// </summary>
		/// <param name="ruleAppName">name of rule application</param>
		bool DoesRuleAppExist(string ruleAppName);

		/// <summary>
		/// Checks if the specified rule application exists by guid
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		bool DoesRuleAppExist(Guid ruleAppGuid);

		/// <summary>
		/// Checks if the specified rule application exists using name and associated label, if configured
		/// </summary>
		/// <param name="ruleAppName">name of rule application</param>
		/// <param name="label">associated label</param>
		bool DoesRuleAppExist(string ruleAppName, string label);

		/// <summary>
		/// Checks if the specified rule application exists using name and revision number
		/// </summary>
		/// <param name="ruleAppName">name of rule application</param>
		/// <param name="publicRevision">revision number</param>
		bool DoesRuleAppExist(string ruleAppName, int publicRevision);

		/// <summary>
		/// Checks if the specified rule application exists using guid and associated label, if configured
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		/// <param name="label">associated label</param>
		bool DoesRuleAppExist(Guid ruleAppGuid, string label);

		/// <summary>
		/// Checks if the specified rule application exists using guid and revision number
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		/// <param name="publicRevision">revision number</param>
		bool DoesRuleAppExist(Guid ruleAppGuid, int publicRevision);

		/// <summary>
		/// Checks if the user has a specific collection of permissions
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="permissions">permissions</param>
		bool DoesUserHavePermissions(RuleUser user, RuleUserRolePermissions[] permissions);

		/// <summary>
		/// Checks if the specified userId has a specific collection of permissions
		/// </summary>
		/// <param name="userId">user id</param>
		/// <param name="permissions">permissions</param>
		bool DoesUserHavePermissions(int userId, RuleUserRolePermissions[] permissions);

		/// <summary>
		/// Checks if the specified username exists
		/// </summary>
		/// <param name="username">username</param>
		bool DoesUserNameExist(string username);

		/// <summary>
		/// Retrieves a dictionary of all labels defined in the catalog, keyed by Label and mapped to a collection of DefInfo instances that is associated with the Label.
		/// </summary>
		ResultMap<LabelInfo, DefInfo> GetAllLabels();

		/// <summary>
		/// Returns all Rule Applications in the catalog, including all Revisions.
		/// </summary>
		/// <returns>A dictionary of all Rule Apps and Revisions in the catalog, keyed by DefInfo as the Rule Application and mapped to the collection of Revisions.</returns>
		IDictionary<DefInfo, RuleAppInfo> GetAllRuleApps();

		/// <summary>
		/// Retrieves a dictionary of all definitions in the catalog tagged as Shareable, keyed by DefInfo as the definition and mapped to the DefInfo instances that are associated with the definition.
		/// </summary>
		ResultMap<DefInfo, DefInfo> GetAllShareableDefs();

		/// <summary>
		/// This returns descriptive information about the connected catalog.
		/// </summary>
		CatalogInfo GetCatalogInformation();

		/// <summary>
		/// This sends the changes and returns the catalog information as it stands after the
		/// update.
		/// </summary>
		CatalogInfo UpdateCatalogInformation(UpdateCatalogInformation updateCatalogInformation);
		
		/// <summary>
		/// Gets all checked out definitions that are contained by the specified Rule Application, keyed by Guid
		/// </summary>
		/// <param name="ruleAppDef">Rule Application that contains checked out definitions</param>
		/// <returns>All checked out definitions that are contained by the specified Rule Application</returns>
		IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Gets all checked out definitions that are contained by the specified Rule Application GUID, keyed by Guid
		/// </summary>
		/// <param name="ruleAppGuid">Rule Application GUID that contains checked out definitions</param>
		/// <returns>All checked out definitions that are contained by the specified Rule Application</returns>
		IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(Guid ruleAppGuid);

		/// <summary>
		/// Gets all checked out definitions that are contained by the specified Rule Application, keyed by Guid
		/// </summary>
		/// <param name="ruleAppDef">Rule Application that contains checked out definitions</param>
		/// <param name="forAllUsers">Specifies true to include checked out definitions from all users; false to include only definitions checked out by the requesting user.</param>
		/// <returns>All checked out definitions that are contained by the specified Rule Application</returns>
		IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(RuleApplicationDef ruleAppDef, bool forAllUsers);

		/// <summary>
		/// Gets all checked out definitions that are contained by the specified Rule Application GUID, keyed by Guid.
		/// </summary>
		/// <param name="ruleAppGuid">Rule Application GUID that contains checked out definitions</param>
		/// <param name="forAllUsers">Specifies true to include checked out definitions from all users; false to include only definitions checked out by the requesting user.</param>
		/// <returns>All checked out definitions that are contained by the specified Rule Application</returns>
		IDictionary<Guid, DefInfo> GetCheckedoutDefsForRuleApp(Guid ruleAppGuid, bool forAllUsers);

		/// <summary>
		/// Returns a history of the checkins that were performed to build the specified Rule Application.
		/// </summary>
		/// <param name="defGuid">The fully-qualified name of the def for which to get checkin history</param>
		/// <returns>
		/// checkin histoory keyed by revision
		/// </returns>
		IDictionary<int, CheckinInfo> GetCheckinHistoryForDef(Guid defGuid);

		/// <summary>
		/// Gets a collection of checkout sets that are contained by the specified Rule Application
		/// </summary>
		/// <param name="ruleAppDef">Rule Application containing the checkout sets</param>
		/// <returns>A collection of checkout sets that are contained by the specified Rule Application</returns>
		/// <remarks>A checkout set encapsulates all of the bulk check-out operations that can occur against a rule application and its containing definitions, along with the comments for each operation.</remarks>
		IEnumerable<CheckoutInfo> GetCheckoutSets(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Gets a collection of checkout sets that are contained by the specified Rule Application
		/// </summary>
		/// <param name="ruleAppGuid">Rule Application containing the checkout sets</param>
		/// <returns>A collection of checkout sets that are contained by the specified Rule Application</returns>
		/// <remarks>A checkout set encapsulates all of the bulk check-out operations that can occur against a rule application and its containing definitions, along with the comments for each operation.</remarks>
		IEnumerable<CheckoutInfo> GetCheckoutSets(Guid ruleAppGuid);

		/// <summary>
		/// Gets a collection of checkout sets that are contained by the specified Rule Application
		/// </summary>
		/// <param name="forAllUsers">Specify true to include checkout sets for all users; false otherwise</param>
		/// <returns>A collection of checkout sets that are contained by the specified Rule Application</returns>
		/// <remarks>A checkout set encapsulates all of the bulk check-out operations that can occur against a rule application and its containing definitions, along with the comments for each operation.</remarks>
		IEnumerable<CheckoutInfo> GetCheckoutSets(bool forAllUsers);

		/// <summary>
		/// Gets value for the named configuration variable
		/// </summary>
		/// <param name="paramName">name of configuration variable</param>
		/// <returns>value of config param</returns>
		string GetConfigParam(string paramName);

		/// <summary>
		/// Gets the specified definition
		/// </summary>
		/// <param name="def">definition to retrieve</param>
		/// <returns>RepositoryDefBase</returns>
		RuleRepositoryDefBase GetDef(Def def);

		/// <summary>
		/// Gets a collection of DefInfo instances from a collection of definitions
		/// </summary>
		IEnumerable<DefInfo> GetDefInfos(ICollection<RuleRepositoryDefBase> defs);

		/// <summary>
		/// Gets a collection of DefInfo instances from a collection of definitions
		/// </summary>
		IEnumerable<DefInfo> GetDefInfos(ICollection<Def> defs);

		/// <summary>
          /// Gets definitions for the specified label
          /// </summary>
		/// <param name="label">labels</param>
          IEnumerable<DefInfo> GetDefsForLabel(string label);

          /// <summary>
          /// Gets all of the definitions in the specified rule app, including the definitions in the current workspace
          /// </summary>
          /// <param name="ruleAppDef">Rule application containing the definitions.</param>
          RuleApplicationDefInfo GetDefsForRuleApp(RuleApplicationDef ruleAppDef);

		/// <summary>
          /// Gets all of the definitions that are associated with the specified Rule Application Schema
          /// </summary>
          /// <param name="schema">The schema that is used by the returned definitions</param>
          /// <returns>A collection of definitions that are associated with the specified Rule Application Schema</returns>
          IList<RuleRepositoryDefBase> GetDefsForRuleAppSchema(Def schema);

		/// <summary>
		/// Gets roles associated with a user
		/// </summary>
		/// <param name="user">user instance</param>
		RuleUserRole[] GetExplicitRolesForUser(RuleUser user);

		/// <summary>
		/// Gets group by groupname
		/// </summary>
		/// <param name="groupname">groupname to search against</param>
		RuleGroup GetGroupByName(string groupname);

		/// <summary>
		/// Gets all groups
		/// </summary>
		/// <param name="includeInactive">include inactive groups</param>
		RuleGroup[] GetGroups(bool includeInactive);

		/// <summary>
		/// Gets a dictionary containing all labels for the specified definition keyed by Def and mapped to a LabelInfo instance that is associated the Def
		/// </summary>
		/// <param name="defGuid">guid of definition to retrieve labels</param>
		ResultMap<Def, LabelInfo> GetLabelsForDef(Guid defGuid);

		/// <summary>
		/// Gets the latest revision of a rule application
		/// </summary>
		/// <param name="ruleAppName">name of repo object</param>
		RuleApplicationDef GetLatestRuleAppRevision(string ruleAppName);

		/// <summary>
		/// Gets the latest revision of a rule application
		/// </summary>
		/// <param name="ruleAppGuid">guid of repo object</param>
		RuleApplicationDef GetLatestRuleAppRevision(Guid ruleAppGuid);

		/// <summary>
		/// Gets the latest revision of a rule application
		/// </summary>
		/// <param name="ruleAppName">name of repo object</param>
		/// <param name="refreshBehavior">refresh objects preference</param>
		RuleApplicationDef GetLatestRuleAppRevision(string ruleAppName, DefRefreshBehavior refreshBehavior);

		/// <summary>
		/// Gets the latest revision of a rule application
		/// </summary>
		/// <param name="ruleAppGuid">Guid of repo object</param>
		/// <param name="refreshBehavior">refresh objects preference</param>
		RuleApplicationDef GetLatestRuleAppRevision(Guid ruleAppGuid, DefRefreshBehavior refreshBehavior);

		/// <summary>
		/// Gets permissions attached to user
		/// </summary>
		RuleUserRolePermissions[] GetPermissions();

		/// <summary>
		/// Gets permissions for a specific role
		/// </summary>
		/// <param name="role">role to see permissions for</param>
		RuleUserRolePermissions[] GetPermissionsForRole(RuleUserRole role);

		/// <summary>
		/// Gets role by role name
		/// </summary>
		/// <param name="name">role name</param>
		RuleUserRole GetRoleByName(string name);

		/// <summary>
		/// Gets roles from repo
		/// </summary>
		RuleUserRole[] GetRoles();

		/// <summary>
		/// Gets roles for specified group
		/// </summary>
		/// <param name="group">group</param>
		RuleGroupRole[] GetRolesForGroup(RuleGroup group);

		/// <summary>
		/// Gets roles attached to a specified permission
		/// </summary>
		/// <param name="permission">permission to see roles for</param>
		RuleUserRole[] GetRolesForPermission(RuleUserRolePermissions permission);

		/// <summary>
		/// Gets roles for specified user
		/// </summary>
		/// <param name="user">user</param>
		RuleUserRole[] GetRolesForUser(RuleUser user);

		/// <summary>
		/// Retrieves the Rule Application identified by the specified checkout-set
		/// </summary>
		/// <param name="app">The checkout set to use as the identifier of the desired Rule Application</param>
		/// <returns>The requested Rule Application</returns>
		RuleApplicationDef GetRuleApp(Def app);

		/// <summary>
		/// Retrieves the Rule Application identified by the RuleAppGUID and the associated label
		/// </summary>
		/// <param name="ruleAppGuid">application guid</param>
		/// <param name="label">associated label</param>
		RuleApplicationDef GetRuleAppByLabel(Guid ruleAppGuid, string label);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the name of the Rule Application; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		RuleAppRef GetRuleAppRef(string ruleAppName);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the guid of the Rule Application; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		RuleAppRef GetRuleAppRef(Guid ruleAppGuid);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the name of the Rule Application and a label; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		/// <param name="ruleAppName">name of rule application</param>
		/// <param name="label">label</param>
		/// <returns>A low bandwidth reference instance of a RuleApplicationDef.  This instance should not be used in standard IxbeLix Runtime operations,
		/// but can be used in certain management operations on the catalog.</returns>
		RuleAppRef GetRuleAppRef(string ruleAppName, string label);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the name of the Rule Application and a revision; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		/// <param name="ruleAppName">Name of rule application</param>
		/// <param name="publicRevision">publicRevision Revision</param>
		/// <returns>A low bandwidth reference instance of a RuleApplicationDef.  This instance should not be used in standard IxbeLix Runtime operations,
		/// but can be used in certain management operations on the catalog.</returns>
		RuleAppRef GetRuleAppRef(string ruleAppName, int publicRevision);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the Guid of the Rule Application and a label; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		/// <param name="label">label</param>
		/// <returns>A low bandwidth reference instance of a RuleApplicationDef.  This instance should not be used in standard IxbeLix Runtime operations,
		/// but can be used in certain management operations on the catalog.</returns>
		RuleAppRef GetRuleAppRef(Guid ruleAppGuid, string label);

		/// <summary>
		/// Retrieves a lightweight reference to a Rule Application using the Guid of the Rule Application and a revision; unlike the GetRuleApp method,
		/// this method returns only the name and Guid, but not any checked out definitions within the Rule Application.
		/// </summary>
		/// <param name="ruleAppGuid">Guid of rule application</param>
		/// <param name="publicRevision">publicRevision Revision</param>
		/// <returns>A low bandwidth reference instance of a RuleApplicationDef.  This instance should not be used in standard IxbeLix Runtime operations,
		/// but can be used in certain management operations on the catalog.</returns>
		RuleAppRef GetRuleAppRef(Guid ruleAppGuid, int publicRevision);

		/// <summary>
		/// Gets a collection of summary info associated with each Rule Application in the catalog
		/// </summary>
		/// <param name="includeCheckoutsForAllUsers">Indicates wheter all checkouts in the catalog for each Rule Application should be included;
		/// if false, only checkouts from the current user in the context of the Rule Application will be included.</param>
		/// <returns>A collection of summary info associated with each Rule Application in the catalog</returns>
		IEnumerable<RuleAppInfo> GetRuleAppSummary(bool includeCheckoutsForAllUsers);

		/// <summary>
		/// Returns the Guid for the latest revision of a schema associated with the latest revision of a rule application
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		Guid GetSchemaGuidForLatestRuleAppRevision(Guid ruleAppGuid);

		/// <summary>
		/// Retrieves a specific version for the specified definition
		/// </summary>
		/// <param name="defGuid">The fully-qualified definition for which to retrieve the specific version</param>
		/// <param name="publicRevision">publicRevision Revision to retrieve</param>
		/// <returns>The definition with the specified major and minor versions</returns>
		RuleRepositoryDefBase GetSpecificDefRevision(Guid defGuid, int publicRevision);

		/// <summary>
		/// Gets a specific revision of a rule application
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule application</param>
		/// <param name="publicRevision">publicRevision Revision to retrieve</param>
		RuleApplicationDef GetSpecificRuleAppRevision(Guid ruleAppGuid, int publicRevision);

		/// <summary>
		/// Gets all stale definitions for the specified Rule Application
		/// </summary>
		/// <param name="ruleAppDef">Rule Application containing the definitions</param>
		StaleDefInfo GetStaleDefsForRuleApp(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Gets user by username
		/// </summary>
		/// <param name="username">username to search against</param>
		RuleUser GetUserByName(string username);

		/// <summary>
		/// Gets user by email address
		/// </summary>
		/// <param name="emailAddress">email address to search against</param>
		RuleUser GetUserByEmail(string emailAddress);

		/// <summary>
		/// Gets all users
		/// </summary>
		/// <param name="includeInactive">include inactive users?</param>
		RuleUser[] GetUsers(bool includeInactive);

		/// <summary>
		/// Verifies if the user has the specified permission
		/// </summary>
		/// <param name="permission">permission to check</param>
		bool HasPermission(RuleUserRolePermissions permission);

		/// <summary>
		/// Verifies if the current user has the specified permission to a specified def
		/// </summary>
		/// <param name="permission">permission to check</param>
		/// <param name="def">definition to check against</param>
		bool HasPermission(RuleUserRolePermissions permission, RuleRepositoryDefBase def);

		/// <summary>
		/// Overwrites the specified rule application with the specified rule application.
		/// </summary>
		/// <param name="targetRuleAppGuid">The fully-qualified name of the target rule application to overwrite</param>
		/// <param name="newRuleAppDef">The source rule application to overwrite the target rule application with</param>
		/// <param name="checkin">Specifies whether to check in the rule application and all contained definitions.</param>
		/// <param name="comments">Optional comment to apply to the overwrite operation</param>
		/// <returns>the catalog version of the IRuleApplicationDef</returns>
		RuleApplicationDef OverwriteRuleApplication(Guid targetRuleAppGuid, RuleApplicationDef newRuleAppDef, bool checkin, string comments);

		/// <summary>
		/// Verifies communication to catalog
		/// </summary>
		void Ping();

		/// <summary>
		/// Promotes the specified Rule Application to a public revision in the catalog
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application definition to promote</param>
		/// <param name="comments">Optional comments to associate with the promotion operation</param>
		/// <returns>The promoted rule application</returns>
		RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleAppDef, string comments);

		/// <summary>
		/// Promotes the specified Rule Application to a public revision in the catalog
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application definition to promote</param>
		/// <param name="description">A optional custom description string which will be saved with the rule application  </param>
		/// <param name="comments">Optional comments to associate with the promotion operation</param>
		/// <returns>The promoted rule application</returns>
		RuleApplicationDef PromoteRuleApplication(RuleApplicationDef ruleAppDef, string description, string comments);

		/// <summary>
		/// Removes the specified group
		/// </summary>
		/// <param name="group">group to remove</param>
		void RemoveGroup(RuleGroup group);

		/// <summary>
		/// Removes group from role
		/// </summary>
		/// <param name="group">group to remove from role</param>
		/// <param name="role">role to remove the group from</param>
		void RemoveGroupFromRole(RuleGroup group, RuleGroupRole role);

		/// <summary>
		/// Removes permissions from a user role
		/// </summary>
		/// <param name="permissions">permissions</param>
		/// <param name="role">user role</param>
		void RemovePermissionsFromRole(RuleUserRolePermissions[] permissions, RuleUserRole role);

		/// <summary>
		/// Removes the specified role
		/// </summary>
		/// <param name="role">role to remove</param>
		void RemoveRole(RuleUserRole role);

		/// <summary>
		/// Removes user roles from a single permission
		/// </summary>
		/// <param name="roles">user roles</param>
		/// <param name="permission">permission</param>
		void RemoveRolesFromPermission(RuleUserRole[] roles, RuleUserRolePermissions permission);

		/// <summary>
		/// Removes the specified user
		/// </summary>
		/// <param name="user">user to remove</param>
		void RemoveUser(RuleUser user);

		/// <summary>
		/// Removes the specified user from a role
		/// </summary>
		/// <param name="user">user</param>
		/// <param name="role">user role</param>
		void RemoveUserFromRole(RuleUser user, RuleUserRole role);

		/// <summary>
		/// Renames an existing label
		/// </summary>
		/// <param name="oldLabel">label name to change from</param>
		/// <param name="newLabel">label name to change to</param>
		void RenameLabel(string oldLabel, string newLabel);

		/// <summary>
		/// Repairs the catalog
		/// </summary>
		/// <returns>DiagnosticInfo. Contains the result of diagnostics that were run on any bad/missing data </returns>
		DiagnosticInfo RepairCatalog();

		/// <summary>
		/// Replaces the Rule Application Schema in the specified Rule Application definition with a new Rule Application Schema
		/// </summary>
		/// <param name="ruleAppDef">The fully-qualified Rule Application to update</param>
		/// <param name="newSchema">The new schema to update the Rule Application Definition to</param>
		/// <returns>A new instance of a fully-qualified Rule Application that reflects the updated schema</returns>
		RuleApplicationDef ReplaceRuleAppSchema(RuleApplicationDef ruleAppDef, Def newSchema);

		/// <summary>
		/// Replaces the Rule Application Schema in the specified Rule Application definition with a new Rule Application Schema
		/// </summary>
		/// <param name="ruleAppDef">The fully-qualified Rule Application to update</param>
		/// <param name="newSchema">The new schema to update the Rule Application Definition to</param>
		/// <param name="implicitElements">Specifies implicit managed translatable schema elements that should persist across the schema change.</param>
		/// <returns>A new instance of a fully-qualified Rule Application that reflects the updated schema</returns>
		RuleApplicationDef ReplaceRuleAppSchema(RuleApplicationDef ruleAppDef, Def newSchema, IEnumerable<RuleRepositoryDefBase> implicitElements);

		/// <summary>
		/// Runs diagnostics on the catalog
		/// </summary>
		DiagnosticInfo RunDiagnostics();

		/// <summary>
		/// Saves the specified rule application
		/// </summary>
		/// <param name="ruleAppDef">rule application instance</param>
		RuleApplicationDef Save(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Sets whether the specified definition is deprecated
		/// </summary>
		/// <param name="def">Def to flag as deprecated</param>
		/// <param name="isDeprecated">true if def should be deprecated; false otherwise</param>
		void SetDeprecatedFlagForDef(RuleRepositoryDefBase def, bool isDeprecated);

		/// <summary>
		/// Sets whether the specified definition is deprecated
		/// </summary>
		/// <param name="defGuid">guid of def to flag as deprecated</param>
		/// <param name="isDeprecated">true if def should be deprecated; false otherwise</param>
		void SetDeprecatedFlagForDef(Guid defGuid, bool isDeprecated);

		/// <summary>
		/// Sets whether the specified rule app should be flagged as active
		/// </summary>
		/// <param name="ruleAppDef">rule app to flag as active</param>
		/// <param name="isActive">true if active; false otherwise</param>
		void SetIsActiveFlagForRuleApp(RuleApplicationDef ruleAppDef, bool isActive);

		/// <summary>
		/// Sets whether the specified rule app should be flagged as active
		/// </summary>
		/// <param name="ruleAppGuid">guid of rule app to flag as active</param>
		/// <param name="isActive">true if active; false otherwise</param>
		void SetIsActiveFlagForRuleApp(Guid ruleAppGuid, bool isActive);

		/// <summary>
		/// Sets the MasterRuleApp flag on the specified definition for the specified Rule Application
		/// </summary>
		/// <param name="def">Def to set the MasterRuleApp flag on</param>
		/// <param name="masterRuleApp">guid of MasterRuleApp to set for the def</param>
		void SetMasterRuleAppForDef(RuleRepositoryDefBase def, Guid? masterRuleApp);

		/// <summary>
		/// Sets the MasterRuleApp flag on the specified definition for the specified Rule Application
		/// </summary>
		/// <param name="defGuid">guid of def to set the MasterRuleApp flag on</param>
		/// <param name="masterRuleApp">guid of MasterRuleApp to set for the def</param>
		void SetMasterRuleAppForDef(Guid defGuid, Guid? masterRuleApp);

		/// <summary>
		/// Sets whether the specified rule app new definitions should be shareable
		/// </summary>
		/// <param name="ruleAppDef">Rule app to set the flag on</param>
		/// <param name="newDefsShareable">true if shareable; false otherwise</param>
		void SetNewDefsShareableFlagForRuleApp(RuleApplicationDef ruleAppDef, bool newDefsShareable);

		/// <summary>
		/// Sets whether the specified rule app new definitions should be shareable
		/// </summary>
		/// <param name="ruleAppGuid">guid of Rule app to set the flag on</param>
		/// <param name="newDefsShareable">true if shareable; false otherwise</param>
		void SetNewDefsShareableFlagForRuleApp(Guid ruleAppGuid, bool newDefsShareable);

		/// <summary>
		/// Sets whether the specified definition could be shared between other rule apps
		/// </summary>
		/// <param name="def">definition to flag</param>
		/// <param name="isShareable">true if shareable; false otherwise</param>
		void SetShareableFlagForDef(RuleRepositoryDefBase def, bool isShareable);

		/// <summary>
		/// Sets whether the specified definition could be shared between other rule apps
		/// </summary>
		/// <param name="defGuid">guid of def to flag</param>
		/// <param name="isShareable">true if shareable; false otherwise</param>
		void SetShareableFlagForDef(Guid defGuid, bool isShareable);

		/// <summary>
		/// Sets password for user
		/// </summary>
		/// <param name="user">user instance</param>
		/// <param name="password">password</param>
		void SetUserPassword(RuleUser user, string password);

		/// <summary>
		/// Sets password for user
		/// </summary>
		/// <param name="userId">userId instance</param>
		/// <param name="password">password</param>
		void SetUserPassword(int userId, string password);

		/// <summary>
		/// Undoes an entire checkout set
		/// </summary>
		/// <param name="ruleAppDef">Rule Application containing the checkout set</param>
		/// <param name="info">The encapsulated checkout set to undo</param>
		/// <param name="allowAnyUser">Specify true to allow this user to undo the checkout set even if it was checked out by another user; false otherwise</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		RuleApplicationDef UndoCheckoutSet(RuleApplicationDef ruleAppDef, CheckoutInfo info, bool allowAnyUser);

		/// <summary>
		/// Undoes a checkout for a single Rule Repository Definition
		/// </summary>
		/// <param name="ruleAppDef">The fully-qualified Rule Application that contains the Rule Repository Definition</param>
		/// <param name="def">The Rule Repository Definition to Undo Check Out</param>
		/// <param name="allowAnyUser">Specify true to allow this user to undo the Check Out of the Rule Repository Definition, even if it was checked out by another user; false otherwise</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		/// <remarks>Applies to Rule Sets, Vocabulary Classes, and Entities only. To undo the check out of a Rule Application itself, use UndoRuleAppCheckout with a Rule Application instance</remarks>
		RuleApplicationDef UndoDefCheckout(RuleApplicationDef ruleAppDef, RuleRepositoryDefBase def, bool allowAnyUser);

		/// <summary>
		/// Undoes the check out for a single definition
		/// </summary>
		/// <param name="ruleAppDef">The rule app containing the definition</param>
		/// <param name="defs">The definitions whose check out is to be undone</param>
		/// <param name="allowAnyUser">Specify true to allow the caller to undo the check out of definitions even if they were checked out by another user; false otherwise</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		/// <remarks>Applies to Rule Sets, Vocabulary Classes, and Entities only. To undo the check out of a Rule Application itself, use UndoRuleAppCheckout with a Rule Application instance</remarks>
		RuleApplicationDef UndoDefCheckouts(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defs, bool allowAnyUser);

		/// <summary>
		/// Undoes a checkout of a Rule Application
		/// </summary>
		/// <param name="ruleAppDef">The Rule Application to undo the check out of</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		RuleApplicationDef UndoRuleAppCheckout(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Undoes a checkout of a Rule Application
		/// </summary>
		/// <param name="app">The checkout set of the Rule Application to undo the check out of</param>
		/// <param name="allowAnyUser">Specify true to allow the caller to undo the check out of the Rule Application even if it was checked out by another user; false otherwise</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		RuleApplicationDef UndoRuleAppCheckout(Def app, bool allowAnyUser);

		/// <summary>
		/// Undoes the Check Out operation for a Rule Application schema
		/// </summary>
		/// <param name="ruleAppDef">The fully-qualified Rule Application containing the Rule Application schema to undo the check out of</param>
		/// <param name="allowAnyUser">Specify true to allow this user to undo the check out of the Rule Application Schema for the Rule Application, even if it was checked out by another user; false otherwise</param>
		/// <returns>An updated Rule Application Definition containing the latest catalog version of the Rule Application and any checked out definitions, after the operation is complete</returns>
		RuleApplicationDef UndoRuleAppSchemaCheckout(RuleApplicationDef ruleAppDef, bool allowAnyUser);

		/// <summary>
		/// Unshares the specifed definition from being available for sharing
		/// </summary>
		/// <param name="ruleAppDef">rule app associated with def to flad</param>
		/// <param name="def">def to flag</param>
		void UnshareDef(RuleApplicationDef ruleAppDef, Def def);

		/// <summary>
		/// Updates specified group
		/// </summary>
		/// <param name="group">group to update</param>
		void UpdateGroup(RuleGroup group);

		/// <summary>
		/// Updates a role
		/// </summary>
		/// <param name="role">role to update</param>
		void UpdateRole(RuleUserRole role);

		/// <summary>
		/// Updates all stale definitions in the workspace to the latest revision in the catalog unless the definition is already checked out by another user (which provides for the opportunity to continue working on the code).
		/// </summary>
		/// <param name="ruleAppDef">A container for top-level Rule Application definition which contains all children definitions</param>
		/// <returns>The refreshed rule application containing all of the <paramref name="ruleAppDef">input</paramref>, plus the updated Defs.  The revision value of the
		/// Rule App definition does not change because of this operation.</returns>
		RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef);

		/// <summary>
		/// Updates all stale definitions in the workspace to the latest revision in the catalog unless the definition is already checked out by another user (which provides for the opportunity to continue working on the code).
		/// This method differs by allowing the client to specify a sub-set of definitions to refresh.  All other definitions are ignored.
		/// </summary>
		/// <param name="ruleAppDef">A container for top-level Rule Application definition which contains all children definitions</param>
		/// <param name="defsToRefresh">A collection of definitions within the <paramref name="ruleAppDef">input</paramref> to refresh to the latest Revisions of each definition in the catalog.</param>
		/// <returns>The refreshed rule application containing all of the <paramref name="ruleAppDef">input</paramref>, plus the updated Defs.  The revision value of the
		/// Rule App definition does not change because of this operation.</returns>
		RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef, ICollection<RuleRepositoryDefBase> defsToRefresh);

		/// <summary>
		/// Updates all stale definitions in the workspace to the latest revision in the catalog unless the definition is already checked out by another user (which provides for the opportunity to continue working on the code).
		/// This method differs by allowing the client to specify a sub-set of definitions to refresh.  All other definitions are ignored.
		/// </summary>
		/// <param name="ruleAppDef">A container for top-level Rule Application definition which contains all children definitions</param>
		/// <param name="defsToRefresh">A collection of definitions within the <paramref name="ruleAppDef">input</paramref> to refresh to the latest Revisions of each definition in the catalog.</param>
		/// <returns>The refreshed rule application containing all of the <paramref name="ruleAppDef">input</paramref>, plus the updated Defs.  The revision value of the
		/// Rule App definition does not change because of this operation.</returns>
		RuleApplicationDef UpdateStaleDefsIxbeLixApp(RuleApplicationDef ruleAppDef, ICollection<Def> defsToRefresh);

		/// <summary>
		/// Updates specified user
		/// </summary>
		/// <param name="user">user to update</param>
		void UpdateUser(RuleUser user);

		/// <summary>
		/// This upgrades the stored schema version of rule apps in the catalog and reports the
		/// outcome.
		/// </summary>
		UpgradeInfo UpgradeRuleAppSchemaVersion();

		/// <summary>
		/// This reports the progress or result of a schema version upgrade.
		/// </summary>
		UpgradeStatus GetUpgradeStatus();

		/// <summary>
		/// Validates that the current user has permission to create/modify all of the elements contained in the RuleApp.
		/// </summary>
		/// <returns>RuleApplicationValidationErrorCollection</returns>
		RuleApplicationValidationErrorCollection ValidatePermissions(RuleApplicationDef ruleAppDef);
	}
}
