using System.ServiceModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Service.Data;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
namespace IxbeLix.Repository.Service
{
	/// <summary>
	/// Both contracts share this namespace, so changing it here alone would split the inherited
	/// operations and break clients built against the current WSDL.
	/// </summary>
	[ServiceContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public interface ICatalogServiceContract : IRepositoryServiceContractCommon
	{
		#region Ping

		/// <summary>
		/// A simple method that can be used to test connectivity status without having to do something like try to read content
		/// or set passwords.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		void Ping();

		#endregion
		#region Upgrade

		/// <summary>
		/// Upgrades Catalog Schema of a ruleapp to latest, if it is on an older version.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UpgradeCatalogRuleAppSchemaVersionResponse UpgradeCatalogRuleAppSchemaVersion(UpgradeCatalogRuleAppSchemaVersionRequest request);

		/// <summary>
		/// Returns the status of a running upgrade for a provided job token.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UpgradeStatusResponse GetUpgradeStatus(GetUpgradeStatusRequest request);

		#endregion
		#region RuleApp operations

		/// <summary>
		/// Create a new ruleapp, persisted, for the first time.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CreateRuleAppResponse CreateRuleApp(CreateRuleAppRequest request);

		/// <summary>
		/// Identical to SaveRuleApp, but named due to observed behaviors of users attempting to overwrite the current version.
		/// Overwritting is a fundamentally dangerous operation due to the potential to overwrite recent changes users have made.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		OverwriteRuleAppResponse OverwriteRuleApp(OverwriteRuleAppRequest request);

		/// <summary>
		/// Persists changes made to an existing ruleapp. Affects the shared rule library with respect to any defs that are checked out.
		/// Changes to existing ruleapps that are checked out are persisted when those defs are checked back in.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		SaveRuleAppResponse SaveRuleApp(SaveRuleAppRequest request);

		/// <summary>
		/// Promoting a ruleapp means taking the current 'master' of a ruleapp and promoting it to 'latest'. Latest = the highest revision number in the database.
		/// Using this API, you can pick a 'master' ruleapp that is not the latest and promote it to latest, creating a new ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		PromoteRuleAppResponse PromoteRuleApp(PromoteRuleAppRequest request);

		/// <summary>
		/// Checks in a ruleapp, which includes sharing any defs that are checked out that need to be shared, if any.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CheckinRuleAppResponse CheckinRuleApp(CheckinRuleAppRequest request);

		/// <summary>
		/// Given a set of definition ids, checks out all of the definitions.
		/// At the end of the checkout, the definition in the ruleapp refers to the 'Checked out' version of the def.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CheckoutDefsResponse CheckoutDefs(CheckoutDefsRequest request);

		/// <summary>
		/// Given a set of definition ids, undoes checkouts of all of those definitions.
		/// Along with the checkout, the ruleapp that was checked out is returned to its original state according to those checkout undos.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UndoCheckoutResponse UndoCheckout(UndoCheckoutRequest request);

		/// <summary>
		/// Fully deletes a ruleapp from the Catalog, including rows that represent the ruleapp in the catalog tables for schema and content.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		DeleteRuleAppResponse DeleteRuleApp(DeleteRuleAppRequest request);

		/// <summary>
		/// Declared without a summary; faults from it reach clients as ServiceFault like every
		/// other operation on this contract.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		DeleteWorkspaceResponse DeleteWorkspace(DeleteWorkspaceRequest request);

		/// <summary>
		/// Create a label that can later be applied to defs or cleaned up.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		CreateLabelResponse CreateLabel(CreateLabelRequest request);

		/// <summary>
		/// Rename a label. Name must be unique at the time of the rename.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RenameLabelResponse RenameLabel(RenameLabelRequest request);

		/// <summary>
		/// Apply a label to a def. Defs can have multiple labels.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		ApplyLabelResponse ApplyLabel(ApplyLabelRequest request);

		/// <summary>
		/// Remove a label from a def. Defs can have multiple labels.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RemoveLabelResponse RemoveLabel(RemoveLabelRequest request);
		#endregion
		#region Ruleapp information read APIs

		/// <summary>
		/// Placed among the read APIs, but its name and response type mark it as a write of ruleapp
		/// data.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UpdateRuleAppResponse UpdateRuleApp(UpdateRuleAppRequest request);

		/// <summary>
		/// Create a def from a given def metadata and def - often found in the ResolveConflictsRefreshResult object type.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UpdateDefResponse UpdateDef(UpdateDefRequest request);

		/// <summary>
		/// Read the defs that are in a requested Ruleapp along with the ruleapp's core information: name, tags, version, etc...
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetRuleAppResponse GetRuleApp(GetRuleAppRequest request);

		/// <summary>
		/// Retrieve the identifying info of a ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetRuleAppRefResponse GetRuleAppRef(GetRuleAppRefRequest request);

		/// <summary>
		/// Retrieve whether a ruleapp exists.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		DoesRuleAppExistResponse DoesRuleAppExist(DoesRuleAppExistRequest request);

		/// <summary>
		/// Get a ruleappmaster's DefInfo.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetDefResponse GetDef(GetDefRequest request);

		/// <summary>
		/// Get a list of defs contained in the specified ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetDefInfosResponse GetDefInfos(GetDefInfosRequest request);

		/// <summary>
		/// Get summary information about a ruleapp
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetRuleAppSummaryResponse GetRuleAppSummary(GetRuleAppSummaryRequest request);

		/// <summary>
		/// Get defs that belong to a specified ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetDefsForRuleAppResponse GetDefsForRuleApp(GetDefsForRuleAppRequest request);

		/// <summary>
		/// Get defs that belong to a specified schema container.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetDefsForSchemaResponse GetDefsForSchema(GetDefsForSchemaRequest request);

		/// <summary>
		/// Get defs that anytime were loaded into a ruleapp but have since been modified in the rule library and are awaiting refresh into the ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetStaleDefsForRuleAppResponse GetStaleDefsForRuleApp(GetStaleDefsForRuleAppRequest request);

		/// <summary>
		/// Get defs that anytime were loaded into a ruleapp and have been refreshed such that they are in their latest form.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetRefreshedDefsForRuleAppResponse GetRefreshedDefsForRuleApp(GetRefreshedDefsForRuleAppRequest request);

		/// <summary>
		/// Performs a refresh of a ruleapp's defs, fetching the latest version from the shared rule library in advance of user activating 'refresh'.
		/// Allows a user to later undo.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		UpdateStaleDefsResponse UpdateStaleDefs(UpdateStaleDefsRequest request);

		/// <summary>
		/// Get all defs that are shareable. Shareable defs are eligible for inclusion into ruleapps.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetShareableDefsResponse GetAllShareableDefs(GetShareableDefsRequest request);

		/// <summary>
		/// Get all ruleapps in the catalog.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetAllRuleappsResponse GetAllRuleapps(GetAllRuleappsRequest request);

		/// <summary>
		/// Get all defs that are checked out.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetCheckedOutDefsResponse GetCheckedOutDefs(GetCheckedOutDefsRequest request);

		/// <summary>
		/// Get all 'checkin' historical ruleapps for a given def.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetCheckinHistoryResponse GetCheckinHistoryForDef(GetCheckinHistoryRequest request);

		/// <summary>
		/// Get all labels for a def.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetLabelsForDefResponse GetLabelsForDef(GetLabelsForDefRequest request);

		/// <summary>
		/// Get defs that have a label applied.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetDefsForLabelResponse GetDefsForLabel(GetDefsForLabelRequest request);

		/// <summary>
		/// Get all labels in the catalog.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetAllLabelsResponse GetAllLabels(GetAllLabelsRequest request);

		/// <summary>
		/// Search for defs with applied label information.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		SearchResponse Search(SearchRequest request);

		#endregion
		#region Schema Admin Access APIs

		/// <summary>
		/// Reports how schema containers are shared between ruleapps, for schema administration.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetSchemaSharingInfoResponse GetSchemaSharingInfo(GetSchemaSharingInfoRequest request);

		#endregion
		#region Active Directory Search API
		/// <summary>
        /// Retrieve a list of users and groups matching a pattern from Active Directory.
        /// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		ADSearchResponse SearchActiveDirectory(ADSearchRequest request);
		#endregion
		#region Ruleapp refresh info API

		/// <summary>
		/// Get information about a ruleapp that is necessarily for executing a refresh of that ruleapp.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		GetRuleAppRefreshInfoResponse GetRuleAppRefreshInfo(GetRuleAppRefreshInfoRequest request);
		#endregion
		#region Catalog Diagnostics API

		/// <summary>
		/// Executes ruleapp/schema integrity diagnostics. Returns the count of issues detected.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RunDiagnosticsResponse RunDiagnostics(RunDiagnosticsRequest request);

		/// <summary>
		/// If diagnostics determined that there are integrity issues, RepairCatalog can fix issues.
		/// </summary>
		[OperationContract]
		[FaultContract(typeof(ServiceFault))]
		RepairCatalogResponse RepairCatalog(RepairCatalogRequest request);

		#endregion
	}
}
