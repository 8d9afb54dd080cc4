/*
 * Internal helpers of the catalog connection that save, check in, check out, refresh, search and
 * create rule applications through the service proxy, plus static walks over a rule app's data
 * elements. Each server call runs inside TrackEvent, which times it under a category in
 * AggExecStats, and most methods end with LogEvents in a finally block so the stats report is
 * written whether the call succeeds or throws. DefXml returned by the proxy is turned back into a
 * RuleApplicationDef, with upgrader warnings logged and only essential upgrade failures rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.Principal;
using System.ServiceModel;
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
		

		/// <summary>
		/// Serializes the whole rule app to XML, builds its metadata and sends both with the
		/// forceOverwrite flag; the guid map the proxy fills through its out parameter is handed
		/// back through reGuids.
		/// </summary>
		internal RuleApplicationDef Save(RuleApplicationDef ruleAppDef, out IDictionary<Guid, Guid> reGuids, bool forceOverwrite) {
			DefXml result;
			IDictionary<Guid, Guid> reGuidMap;

			try {
				// Lambdas cannot assign the method's out parameter, so the proxy writes into these
				// locals. They are initialised first because assignments made inside a lambda do
				// not count as definite assignment.
				result = null; reGuidMap = null;
				TrackEvent(EventType.OtherServerCalls, _ => {
				                             	RuleAppMetadata metadata = RuleAppMetadata.Create(ruleAppDef);
				                             	string content = XmlSerializationUtility.ObjectToXML(ruleAppDef);

				                             	result = _proxy.Save(Def.FromDefBase(ruleAppDef), content, metadata, out reGuidMap, forceOverwrite);
				                             });
				// reGuids is only set once the server call has returned; if TrackEvent throws, the
				// exception propagates and no map is handed back.
				reGuids = reGuidMap; reGuids = reGuidMap;

				RuleApplicationDef ruleapp = null;
				try {
					ruleapp = DefXml.ToDef<RuleApplicationDef>(result);
				}
				catch(RuleAppUpgraderException upgraderIssue) {
					Global.Log.LogWarning(this, upgraderIssue.Message + Environment.NewLine + Utility.StringArrayToNewlineDelimitedString(upgraderIssue.UpgraderWarnings));
					ruleapp = upgraderIssue.UpgradedRuleApp;
					if(upgraderIssue.Essential) { throw; }
				}

				return ruleapp;
			}
			finally {
				LogEvents("Save");
			}
		}

		/// <summary>
		/// Stamps the validation time, then checks in the app, its schema and every catalog-managed
		/// descendant in a single call, and marks the returned tree as checked in.
		/// </summary>
		internal RuleApplicationDef Checkin(RuleApplicationDef ruleAppDef, string comments, out IDictionary<Guid, Guid> reGuids) {
			IDictionary<Guid, Guid> reGuidMap;
			RuleApplicationDef result;

			try {
				result = null; reGuidMap = null;

				TrackEvent(EventType.OtherServerCalls, _ =>
				                             {

				                             	ruleAppDef.LastValidateDateTimeUtc = DateTime.UtcNow;

				                             	RuleAppMetadata metadata = RuleAppMetadata.Create(ruleAppDef);
				                             	// The app and schema defs always go first; VisitDefs
				                             	// then appends each descendant that
				                             	// IsCatalogManagedDef accepts.
				                             	var defs = new List<Def> { Def.FromDefBase(ruleAppDef), Def.FromRuleAppSchema(ruleAppDef) };
				                             	ruleAppDef.VisitDefs(def => { if(RuleRepositoryDefBase.IsCatalogManagedDef(def)) defs.Add(Def.FromDefBase(def)); });

				                             	DefXml appXml = _proxy.Checkin(comments, Def.FromDefBase(ruleAppDef), metadata, defs, out reGuidMap);
				                             	result = ToRuleapp(appXml);
				                             });

				reGuids = reGuidMap;
				// These catalog flags are set locally on the deserialized result. The sharing
				// state is copied from the submitted app rather than taken from the returned one.
				result.SchemaCatalogState = CatalogState.CheckedIn;
				result.SchemaCatalogSharingState = ruleAppDef.SchemaCatalogSharingState;
				RuleRepositoryDefBase.SetRecursiveCatalogState(result, CatalogState.CheckedIn);
				return result;
			}
			finally {
				LogEvents("CheckIn");
			}
		}


		/// <summary>
		/// After checkout, the local def is found by guid. A RuleApplicationDef gets only its own
		/// state changed, so its children are left alone; any other def is marked recursively.
		/// </summary>
		internal void CheckoutDef(RuleApplicationDef ruleAppDef, Def def, string comments) {
			try {
				var newDefRefs = new List<Def> { def };
				Checkout(ruleAppDef, newDefRefs, comments);

				RuleRepositoryDefBase d = ruleAppDef.LookupItemReturnNull(def.Guid);
				if(d is RuleApplicationDef) {
					d.CatalogState = CatalogState.CheckedOut;
				}
				else {
					RuleRepositoryDefBase.SetRecursiveCatalogState(d, CatalogState.CheckedOut);
				}
			}
			finally {
				LogEvents("CheckoutDef");
			}
		}

		internal void CheckoutDefs(RuleApplicationDef ruleAppDef, ICollection<Def> defs, string comments) {
			try {
				// Checkout takes a List, so the incoming collection is copied into one.
				Checkout(ruleAppDef, new List<Def>(defs), comments);
			}
			finally {
				LogEvents("CheckoutDefs");
			}
		}


		/// <summary>
		/// This is an iterator, so the server call inside GetDefsForRuleAppSchema runs on first
		/// enumeration, not when this method is called.
		/// </summary>
		internal IEnumerable<Guid> GetDefGuidsForRuleAppSchema(Def schema) {
			foreach(RuleRepositoryDefBase def in GetDefsForRuleAppSchema(schema)) {
				yield return def.Guid;
			}
		}

		/// <summary>
		/// Sends every revision-tracked def in the tree, plus the schema, in one request, and
		/// receives five results through local copies because lambdas cannot assign out parameters.
		/// </summary>
		internal void GetRuleAppRefreshInfo(RuleApplicationDef ruleAppDef, bool allUsers, out RuleAppInfo appInfo, out RuleApplicationDefInfo defInfos, out IDictionary<Guid, DefInfo> checkedOutDefs, out IEnumerable<Def> refreshedDefs, out IEnumerable<Guid> schemaGuids) {
			if(ruleAppDef == null) {
				throw new ArgumentNullException("ruleAppDef");
			}

			try {
				RuleAppInfo appInfoCopy = null;
				RuleApplicationDefInfo defInfosCopy = null;
				IDictionary<Guid, DefInfo> checkedOutDefsCopy = null;
				IEnumerable<Def> refreshedDefsCopy = null;
				IEnumerable<Guid> schemaGuidsCopy = null;

				var allDefList = new List<Def>();
				BuildDefList(ruleAppDef, allDefList);
				// The schema is not reached by the tree walk, so it is appended at its current
				// revision.
				allDefList.Add(Def.CreateForRuleApplicationSchema(ruleAppDef.SchemaGuid, ruleAppDef.SchemaRevision));

				TrackEvent(EventType.GetInfo, _ => _proxy.GetRuleAppRefreshInfo(Def.FromDefBase(ruleAppDef),
				                             														Def.FromRuleAppSchema(ruleAppDef),
				                             														allDefList,
				                             														allUsers,
				                             														out appInfoCopy,
				                             														out defInfosCopy,
				                             														out checkedOutDefsCopy,
				                             														out refreshedDefsCopy,
				                             														out schemaGuidsCopy));

				appInfo = appInfoCopy;
				defInfos = defInfosCopy;
				checkedOutDefs = checkedOutDefsCopy;
				refreshedDefs = refreshedDefsCopy;
				schemaGuids = schemaGuidsCopy;
			}
			finally {
				LogEvents("GetDefsForRuleApp");
			}
		}

		internal SearchResult Search(SearchParameters criterion, bool caseSensitive, ManagedElementFilterType filter, int resultLimit) {
			// A single criterion is wrapped in an array with MatchAll, so it behaves like a
			// one-item search.
			return Search(new[] {criterion}, SearchChaining.MatchAll, caseSensitive, filter, resultLimit);
		}

		internal SearchResult Search(ICollection<SearchParameters> criteria, SearchChaining chaining, bool caseSensitive, ManagedElementFilterType filter, int resultLimit) {
			SearchResult result;

			if(criteria == null) {
				throw new ArgumentNullException("criteria");
			}

			// Zero or a negative limit is rejected before any server call is made.
			if(resultLimit < 1) {
				throw new ArgumentException("resultLimit parameter should be > 0.");
			}

			try {
				result = null;

				TrackEvent(EventType.GetDefs, _ => result = _proxy.Search(new List<SearchParameters>(criteria), chaining, caseSensitive, filter, resultLimit));

				return result;
			}
			finally {
				LogEvents("Search");
			}
		}

		internal ADSearchResults SearchActiveDirectory(ADSearchCriteria criteria) {
			ADSearchResults result;

			if(criteria == null) {
				throw new ArgumentNullException("criteria");
			}

			try {
				result = null;

				TrackEvent(EventType.OtherServerCalls, _ => result = _proxy.SearchActiveDirectory(criteria));

				return result;
			}
			finally {
				LogEvents("Search ActiveDirectory");
			}
		}

		/// <summary>
		/// Collects each leaf data element that some schema element consumes, together with
		/// everything it consumes in turn. Example: if schema element S consumes data element A, A
		/// consumes data element B and endpoint E, the result is {A, B, E}. An app with no data
		/// elements returns an empty array at once.
		/// </summary>
		internal static RuleRepositoryDefBase[] GetSchemaDependencies(RuleApplicationDef ruleAppDef) {
			var dataElements = GetAllDataElements(ruleAppDef).ToList();
			if(dataElements.Any() == false) {
				return new RuleRepositoryDefBase[0];
			}

			var network = DefUsageNetwork.Create(ruleAppDef);
			var dependencies = new HashSet<RuleRepositoryDefBase>();
			foreach(DataElementDef dataElement in dataElements) {
				// Elements already pulled in through another element's chain are skipped, and the
				// break below stops after the first schema consumer, since one is enough.
				if(dependencies.Contains(dataElement) == false) {
					foreach(DefUsage usage in network.GetDefUsages(dataElement.Guid).Where(usage => usage.UsageType == DefUsageType.ConsumedBy)) {
						RuleRepositoryDefBase dependent = ruleAppDef.LookupItem(usage.Element);
						if(dependent != null && dependent.IsSchemaElement) {
							dependencies.Add(dataElement);
							foreach(RuleRepositoryDefBase dependency in GetDataElementDependencies(dataElement, ruleAppDef, network)) {
								if(dependencies.Contains(dependency) == false) {
									dependencies.Add(dependency);
								}
							}

							break;
						}
					}
				}
			}

			return dependencies.ToArray();
		}

		/// <summary>
		/// Flattens nested containers: a data element that itself contains data elements is not
		/// yielded, only its leaves. A container C holding X and Y yields X and Y, not C.
		/// </summary>
		private static IEnumerable<DataElementDef> GetAllDataElements(IContainsDataElements container) {
			foreach(DataElementDef dataElement in container.DataElements) {
				if(dataElement is IContainsDataElements) {
					foreach(DataElementDef nestedElement in GetAllDataElements((IContainsDataElements)dataElement)) {
						yield return nestedElement;
					}

					continue;
				}

				yield return dataElement;
			}
		}

		/// <summary>
		/// Follows Consumes edges. Data elements are yielded and then recursed into, endpoints are
		/// yielded without recursion, and anything else or anything not found in the app is
		/// skipped. Duplicates are possible; the caller's HashSet removes them.
		/// </summary>
		private static IEnumerable<RuleRepositoryDefBase> GetDataElementDependencies(DataElementDef dataElement, RuleApplicationDef ruleAppDef, DefUsageNetwork network) {
			foreach(DefUsage consumedUsage in network.GetDefUsages(dataElement.Guid).Where(usage => usage.UsageType == DefUsageType.Consumes)) {
				RuleRepositoryDefBase dependent = ruleAppDef.LookupItem(consumedUsage.Element);
				if(dependent == null) {
					continue;
				}

				if(dependent is DataElementDef) {
					yield return dependent;
					foreach(RuleRepositoryDefBase dependency in GetDataElementDependencies((DataElementDef)dependent, ruleAppDef, network)) {
						yield return dependency;
					}
				}
				else if(dependent is EndPointDef) {
					yield return dependent;
				}
			}
		}

		/// <summary>
		/// Depth-first pre-order walk. A def whose RevisionsAndGuidOmissionOmitted is nonzero is
		/// left out, but its children are still visited.
		/// </summary>
		private static void BuildDefList(RuleRepositoryDefBase def, ICollection<Def> allDefList) {
			if(def.RevisionsAndGuidOmissionOmitted == 0) {
				allDefList.Add(Def.FromDefBase(def));
			}

			RuleRepositoryDefCollection[] childCollections = def.GetAllChildCollections();
			for(int i = 0; i < childCollections.Length; i++) {
				for(int j = 0; j < childCollections[i].Count; j++) {
					BuildDefList(childCollections[i][j], allDefList);
				}
			}
		}

		/// <summary>
		/// Only the guid, comments, metadata and sharing flag are sent, not the XML content. The
		/// returned DefXml goes through ToRuleapp, so upgrade handling applies here as well.
		/// </summary>
		private RuleApplicationDef CreateRuleApp(RuleApplicationDef ruleapp, string comments, bool shareExistingDefs) {
			DefXml newRuleApp;
			RuleAppMetadata metadata;

			try {
				newRuleApp = null;
				metadata = RuleAppMetadata.Create(ruleapp);

				TrackEvent(EventType.OtherServerCalls, _ => newRuleApp = _proxy.CreateRuleApp(ruleapp.Guid, comments, metadata, shareExistingDefs));

				return ToRuleapp(newRuleApp);
			}
			finally {
				LogEvents("CreateRuleApplication");
			}
		}
	}
}
