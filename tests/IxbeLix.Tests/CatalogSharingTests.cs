using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Repository.Service.Data;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Shared defs, search, settings and maintenance of the catalog, run against the stand-in catalog
	/// server through RuleCatalogConnection and RuleCatalogController as a caller runs them.
	/// </summary>
	public class CatalogSharingTests : IClassFixture<CatalogFixture>
	{
		/// <summary>
		/// xUnit shares one fixture, and so one catalog, across all tests of this class. Each test
		/// therefore creates rule apps under names of its own.
		/// </summary>
		private readonly CatalogFixture _catalog;

		public CatalogSharingTests(CatalogFixture catalog)
		{
			_catalog = catalog;
		}

		/// <summary>
		/// The Order app under the given name, with an app-level rule set of one rule on the condition.
		/// </summary>
		private static RuleApplicationDef AppWithRuleSet(string name, string ruleSetName, string condition)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Name = name;
			var ruleSet = new RuleSetDef(ruleSetName);
			ruleSet.Rules.Add(new SimpleRuleDef("Large", condition));
			ruleApp.RuleSets.Add(ruleSet);
			return ruleApp;
		}

		private static string Condition(RuleApplicationDef ruleApp, string ruleSetName)
		{
			// A rule's full name is app name, rule set name and rule name, joined by dots.
			return ((SimpleRuleDef)ruleApp.LookupItemByFullName(ruleApp.Name + "." + ruleSetName + ".Large")).Condition.FormulaText;
		}

		[Fact]
		public void ADefSharedByTwoRuleAppsAndChangedInOneIsStaleInTheOtherAndUpdatedThere()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				var controller = new RuleCatalogController(connection, RuleCatalogControllerMode.irAuthor);
				RuleApplicationDef pricing = connection.CreateRuleApplication(AppWithRuleSet("Pricing", "SharedRules", "Total > 100"), "");
				// The rule set must be marked shareable before Billing can list it among the
				// shareable defs.
				controller.SetShareableFlagForDef(pricing.RuleSets["SharedRules"], true);

				RuleApplicationDef billing = OrderApp.Create();
				billing.Name = "Billing";
				billing = connection.CreateRuleApplication(billing, "");
				connection.CheckoutRuleApplication(billing, false, "share");
				DefInfo shareable = controller.GetShareableDefsByDefType(typeof(RuleSetDef), billing).Single(d => d.Value.Name == "SharedRules").Value;
				// Checkin returns the new revision, which replaces the local copy of Billing.
				billing = connection.Checkin(controller.ShareDefFromAnotherRuleApp(new List<DefInfo> { shareable }, billing, billing, null), "shared");

				connection.CheckoutRuleApplication(pricing, true, "raise");
				((SimpleRuleDef)pricing.LookupItemByFullName("Pricing.SharedRules.Large")).Condition.FormulaText = "Total > 200";
				connection.Checkin(pricing, "raised");

				billing = connection.GetLatestRuleAppRevision("Billing");
				// Billing keeps its copy of the shared rule set until it is updated, so the old
				// condition remains.
				Assert.Equal("Total > 100", Condition(billing, "SharedRules"));
				Assert.Equal("SharedRules", controller.GetStaleDefsForRuleApp(billing).Defs.Single().Name);
				RuleApplicationDef updated = controller.UpdateStaleDefIxbeLixApp(billing);
				Assert.Equal("Total > 200", Condition(updated, "SharedRules"));
				Assert.Equal(0, controller.GetStaleDefsForRuleApp(updated).Count);
				// Pricing holds the def that was changed, so nothing is stale there.
				Assert.Equal(0, controller.GetStaleDefsForRuleApp(connection.GetLatestRuleAppRevision("Pricing")).Count);
			}
		}

		[Fact]
		public void ARuleAppBoundToAnotherAppsSchemaGetsItsEntitiesAndTheirChanges()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				var controller = new RuleCatalogController(connection, RuleCatalogControllerMode.irAuthor);
				RuleApplicationDef orders = OrderApp.Create();
				orders.Name = "Orders";
				orders = connection.CreateRuleApplication(orders, "");
				controller.SetShareableFlagForSchema(orders, true);
				Assert.Equal(new[] { "Order" }, connection.GetDefsForRuleAppSchema(Def.FromRuleAppSchema(orders)).Select(d => d.Name));

				RuleApplicationDef invoices = connection.ReplaceRuleAppSchema(new RuleApplicationDef("Invoices"), Def.FromRuleAppSchema(orders));
				// Order comes with 3 fields from OrderApp.Create. After Discount is added to
				// Orders, the updated copy has 4.
				Assert.Equal(3, invoices.Entities["Order"].Fields.Count);
				invoices = connection.CreateRuleApplication(invoices, "");
				Assert.Equal(0, controller.GetStaleDefsForRuleApp(orders).Count);

				connection.CheckoutRuleApplication(orders, true, "discount");
				orders.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));
				connection.Checkin(orders, "discount");

				invoices = connection.GetLatestRuleAppRevision("Invoices");
				// The entity and the schema def are both stale. The names are sorted so the
				// comparison does not depend on the order returned.
				Assert.Equal(new[] { "EntityDef", "RuleApplicationSchemaDef" }, controller.GetStaleDefsForRuleApp(invoices).Defs.Select(d => d.Key.DefType.Name).OrderBy(n => n));
				RuleApplicationDef updated = controller.UpdateStaleDefIxbeLixApp(invoices);
				Assert.Equal(4, updated.Entities["Order"].Fields.Count);
				Assert.Equal(0, controller.GetStaleDefsForRuleApp(updated).Count);
			}
		}

		[Fact]
		public void SearchFindsDefsByNameAndRuleExpressionAndActiveDirectoryIsRefused()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				var controller = new RuleCatalogController(connection, RuleCatalogControllerMode.irAuthor);
				connection.CreateRuleApplication(AppWithRuleSet("Searched", "FindMe", "Quantity >= 7"), "");

				Func<SearchParameters, bool, List<string>> search = (criterion, caseSensitive) => controller
					.Search(new[] { criterion }, SearchChaining.MatchAll, caseSensitive, ManagedElementFilterType.RuleSet, 10).MatchingDefs
					.Where(m => m.Value.Any(app => app.Name == "Searched")).Select(m => m.Key.Name).ToList();
				Assert.Equal(new[] { "FindMe" }, search(SearchParameters.CreateForDefName("findme"), false));
				// The def name is "FindMe", so the lower-case search finds it only when case is
				// ignored.
				Assert.Empty(search(SearchParameters.CreateForDefName("findme"), true));
				Assert.Equal(new[] { "FindMe" }, search(SearchParameters.CreateForRuleExpressions("Quantity >= 7"), true));
				Assert.Empty(search(SearchParameters.CreateForRuleExpressions("Quantity >= 8"), true));

				// The Active Directory lookup is refused with an error. The test checks only that
				// the message names Active Directory.
				RuleException refused = Assert.ThrowsAny<RuleException>(() => controller.GetUserActiveDirectoryGroups(CatalogFixture.Admin));
				Assert.Contains("Active Directory", refused.ToString());
			}
		}

		[Fact]
		public void ConfigParametersAndProviderPropertiesAnswerFromTheCatalog()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				Assert.Equal("Rules of the house", connection.UpdateCatalogInformation(new UpdateCatalogInformation { Name = "Rules of the house" }).Name);
				Assert.Equal("Rules of the house", connection.GetConfigParam("CatalogName"));
				Assert.Equal("Rules of the house", connection.GetCatalogInformation().Name);
				// The schema version is reported as the enum's integer value, written as text.
				Assert.Equal(((int)RuleCatalogConnection.DbSchemaVersion).ToString(), connection.GetConfigParam("DbSchemaVersion"));
				// An unknown parameter gives null, not an exception.
				Assert.Null(connection.GetConfigParam("NoSuchParam"));
				Assert.True(connection.DoesProviderSupportSetPassword());
			}
		}

		[Fact]
		public void UpgradeStatusDiagnosticsAndRepairAnswerFromTheCatalogsState()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleApplicationDef master = OrderApp.Create();
				master.Name = "Master";
				master = connection.CreateRuleApplication(master, "");
				RuleApplicationDef holder = OrderApp.Create();
				holder.Name = "Holder";
				holder = connection.CreateRuleApplication(holder, "");

				UpgradeInfo upgrade = connection.UpgradeRuleAppSchemaVersion();
				UpgradeStatus status = connection.GetUpgradeStatus();
				Assert.True(upgrade.UpgradeSuccessful);
				// The message counts 0 steps done out of the maximum. The status then reports the
				// step at that maximum, with no upgrade running.
				Assert.StartsWith("0 of " + status.UpgradeStepMax + " ", upgrade.UpgradeMessage);
				Assert.False(status.UpgradeInProgress);
				Assert.True(status.UpgradeStepMax >= 2);
				Assert.Equal(status.UpgradeStepMax, status.UpgradeStep);

				connection.SetMasterRuleAppForDef(holder.Entities["Order"].Guid, master.Guid);
				// Deleting Master's revisions leaves Holder's Order entity pointing at a master
				// app that no longer exists. This gives one invalid record, in Holder.
				connection.DeleteAllRuleAppRevisions(master.Guid);
				DiagnosticInfo diagnostics = connection.RunDiagnostics();
				Assert.False(diagnostics.IsValid);
				DiagnosticResult masters = diagnostics.DiagnosticResults.Single(r => !r.IsValid);
				Assert.Equal(1, masters.InvalidRecordCount);
				Assert.Equal(new[] { "Holder" }, masters.RuleAppsAffected);

				// The first repair fixes that one record. The second repair finds nothing left in
				// any check.
				Assert.StartsWith("Repaired: 1 ", connection.RepairCatalog().DiagnosticResults.Single(r => r.ValidationRuleNumber == masters.ValidationRuleNumber).ValidationMessage);
				DiagnosticInfo repairedAgain = connection.RepairCatalog();
				Assert.True(repairedAgain.IsValid);
				Assert.All(repairedAgain.DiagnosticResults, r => Assert.StartsWith("Nothing to repair", r.ValidationMessage));
				Assert.True(connection.RunDiagnostics().IsValid);
			}
		}
	}
}
