// Stand-in for the rule catalog server (see README): the catalog's settings (configuration parameters,
// its name, its providers) and its maintenance: the rule application schema upgrade and its status,
// diagnostics and repair of the store.
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data.Requests;
using IxbeLix.Repository.Service.Data.Responses;
using IxbeLix.Repository.Service.Requests;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.CatalogServer
{
	internal sealed partial class CatalogService
	{
		/// <summary>
		/// The value of the configuration parameter, or null where the catalog has no such parameter.
		/// </summary>
		public StringResponse GetConfigParam(GetConfigParamRequest request)
		{
			return Serve(request, user =>
			{
				string value;
				_store.ConfigParams.TryGetValue(request.ParamName, out value);
				return new StringResponse(value);
			});
		}

		public CatalogInfoResponse UpdateCatalogInformation(UpdateCatalogInformationRequest request)
		{
			Serve(request, user => _store.ConfigParams[CatalogStore.CatalogNameParam] = request.UpdateCatalogInformation.Name);
			return GetCatalogInformation(null);
		}

		/// <summary>
		/// The stand-in's providers: built-in users, whose passwords the catalog sets, and the
		/// in-memory store.
		/// </summary>
		public ProviderPropertiesResponse GetProviderProperties(GetProviderPropertiesRequest request)
		{
			return Serve(request, user =>
			{
				if(request.ProviderType == ProviderType.Authentication)
					return new ProviderPropertiesResponse(new AuthenticationProviderProperties("BuiltIn", true, false));
				return new ProviderPropertiesResponse(new RepositoryProviderProperties("InMemory"));
			});
		}

		/// <summary>
		/// Rewrites each checked-in revision stored in an older rule application schema version in
		/// the current one, one step a revision.
		/// </summary>
		public UpgradeCatalogRuleAppSchemaVersionResponse UpgradeCatalogRuleAppSchemaVersion(UpgradeCatalogRuleAppSchemaVersionRequest request)
		{
			return Serve(request, user =>
			{
				List<StoredRevision> revisions = _store.RuleApps.Values.SelectMany(app => app.Revisions).ToList();
				var status = new UpgradeStatus { UpgradeInProgress = true, UpgradePassMax = 1, UpgradePass = 1, UpgradeStepMax = revisions.Count };
				_store.UpgradeStatus = status;
				int upgraded = 0;
				foreach(StoredRevision revision in revisions)
				{
					int featureVersion;
					RuleApplicationDef.IsRuleApplicationDef(revision.Xml, out featureVersion);
					if(featureVersion < RuleApplicationDef.CurrentFeatureVersion)
					{
						revision.Xml = RuleApplicationDef.LoadXml(revision.Xml).GetXml();
						upgraded++;
					}
					status.UpgradeStep++;
				}
				status.UpgradeInProgress = false;
				_store.ConfigParams[CatalogStore.RuleAppSchemaVersionParam] = RuleApplicationDef.CurrentFeatureVersion.ToString();
				return new UpgradeCatalogRuleAppSchemaVersionResponse(new UpgradeInfo
				{
					UpgradeSuccessful = true,
					UpgradeMessage = string.Format("{0} of {1} rule application revisions upgraded to schema version {2}.", upgraded, revisions.Count, RuleApplicationDef.CurrentFeatureVersion)
				});
			});
		}

		public UpgradeStatusResponse GetUpgradeStatus(GetUpgradeStatusRequest request)
		{
			return Serve(() => new UpgradeStatusResponse(_store.UpgradeStatus));
		}

		/// <summary>
		/// Shared defs whose master rule application the catalog no longer holds, by the rule
		/// applications that hold them; a repair clears their master.
		/// </summary>
		private DiagnosticResult CheckMasterRuleApps(bool repair)
		{
			List<StoredDef> mastered = _store.RuleApps.Values.SelectMany(app => app.Defs.Values).Distinct().Where(d => d.MasterRuleAppGuid.HasValue).ToList();
			List<StoredDef> invalid = mastered.Where(d => !_store.RuleApps.ContainsKey(d.MasterRuleAppGuid.Value)).ToList();
			string[] affected = _store.RuleApps.Values.Where(app => invalid.Any(d => app.Defs.ContainsKey(d.Guid))).Select(app => app.Name).ToArray();
			if(repair)
				invalid.ForEach(d => d.MasterRuleAppGuid = null);
			return Diagnostic(1, "Master rule applications of shared defs", DiagnosticResult.ResultType.Corruption, mastered.Count, invalid.Count, affected, repair,
				"shared defs name a master rule application the catalog no longer holds");
		}

		/// <summary>
		/// Working copies of users who hold no check-out on the rule application; a repair deletes
		/// them.
		/// </summary>
		private DiagnosticResult CheckWorkingCopies(bool repair)
		{
			int total = 0;
			var invalid = new List<KeyValuePair<StoredRuleApp, string>>();
			foreach(StoredRuleApp app in _store.RuleApps.Values)
			{
				total += app.WorkingXml.Count;
				invalid.AddRange(app.WorkingXml.Keys.Where(name => !app.Checkouts.Exists(c => string.Equals(c.Username, name, StringComparison.OrdinalIgnoreCase))).Select(name => new KeyValuePair<StoredRuleApp, string>(app, name)));
			}
			if(repair)
				invalid.ForEach(copy => copy.Key.WorkingXml.Remove(copy.Value));
			return Diagnostic(2, "Working copies without a check-out", DiagnosticResult.ResultType.Warning, total, invalid.Count, invalid.Select(copy => copy.Key.Name).Distinct().ToArray(), repair,
				"working copies belong to users who hold no check-out on their rule application");
		}

		private static DiagnosticResult Diagnostic(int number, string name, DiagnosticResult.ResultType type, int total, int invalid, string[] affected, bool repaired, string problem)
		{
			string message;
			if(invalid == 0)
				message = repaired ? "Nothing to repair: no " + problem + "." : "No " + problem + ".";
			else
				message = (repaired ? "Repaired: " : "") + invalid + " of " + total + " " + problem + ".";
			return new DiagnosticResult
			{
				Type = type,
				ValidationRuleNumber = number,
				ValidationRuleName = name,
				IsValid = invalid == 0 || repaired,
				TotalRecordCount = total,
				InvalidRecordCount = invalid,
				RuleAppsAffected = affected,
				ValidationMessage = message
			};
		}

		private DiagnosticInfo Diagnose(bool repair)
		{
			DiagnosticResult[] results = { CheckMasterRuleApps(repair), CheckWorkingCopies(repair) };
			return new DiagnosticInfo { IsValid = results.All(r => r.IsValid), DiagnosticResults = results };
		}

		public RunDiagnosticsResponse RunDiagnostics(RunDiagnosticsRequest request)
		{
			return Serve(request, user => new RunDiagnosticsResponse(Diagnose(false)));
		}

		public RepairCatalogResponse RepairCatalog(RepairCatalogRequest request)
		{
			return Serve(request, user => new RepairCatalogResponse(Diagnose(true)));
		}
	}
}
