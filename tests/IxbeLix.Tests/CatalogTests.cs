using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using IxbeLix.CatalogServer;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Client;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Service;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// The stand-in catalog server, opened in-process on a free localhost port with one administrator.
	/// </summary>
	public sealed class CatalogFixture : IDisposable
	{
		public const string Admin = "admin";
		public const string Password = "s3cret";
		public readonly Uri Uri;
		private readonly IDisposable _host;

		public CatalogFixture()
		{
			// Port 0 lets the system pick a free loopback port. The listener is stopped before the
			// host opens so that the host can bind the same port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			Uri = new Uri("http://localhost:" + port + "/catalog/");
			_host = CatalogHost.Open(Uri, Admin, Password);
		}

		/// <summary>
		/// Every call opens a new connection with a 30-second timeout and built-in authentication.
		/// Only the password can vary, so a test can try a wrong one.
		/// </summary>
		public RuleCatalogConnection Connect(string password = Password)
		{
			return new RuleCatalogConnection(Uri, TimeSpan.FromSeconds(30), Admin, password, RuleCatalogAuthenticationType.BuiltIn);
		}

		public void Dispose()
		{
			_host.Dispose();
		}
	}

	/// <summary>
	/// The catalog client's jobs, run against the stand-in catalog server as a caller runs them.
	/// </summary>
	public class CatalogTests : IClassFixture<CatalogFixture>
	{
		private readonly CatalogFixture _catalog;

		public CatalogTests(CatalogFixture catalog)
		{
			_catalog = catalog;
		}

		[Fact]
		public void LogInWithTheRightPasswordServesTheUser()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				Assert.Equal(CatalogFixture.Admin, connection.GetUserByName(CatalogFixture.Admin).Name);
			}
		}

		[Fact]
		public void LogInWithAWrongPasswordIsRefused()
		{
			// Opening the connection with a wrong password does not throw. The refusal comes only
			// with the first request below.
			using (RuleCatalogConnection connection = _catalog.Connect("wrong"))
			{
				Assert.Throws<AuthenticationException>(() => connection.GetUserByName(CatalogFixture.Admin));
			}
		}

		[Fact]
		public void CheckedInRevisionsAreServedByRevisionAndLabel()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleApplicationDef ruleApp = OrderApp.Create();
				ruleApp.Name = "Revisions";
				ruleApp = connection.CreateRuleApplication(ruleApp, "Order");
				// The app was created as revision 1. Checking it out, editing it, saving and
				// checking in makes revision 2.
				connection.CheckoutRuleApplication(ruleApp, true, "Discount");
				ruleApp.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));
				// Checkin returns the def as checked in, and the PublicRevision assert below reads
				// that returned copy.
				ruleApp = connection.Checkin(connection.Save(ruleApp), "Discount added");
				connection.CreateLabel("Released", "");
				// The label goes on revision 1, fetched by number, although revision 2 is by now
				// the latest.
				connection.ApplyLabel(connection.GetSpecificRuleAppRevision(ruleApp.Guid, 1), "Released");

				// OrderApp.Create gives Order three fields. That makes 3 at revision 1 and 4 once
				// Discount is added.
				Assert.Equal(2, ruleApp.PublicRevision);
				Assert.Equal(4, connection.GetLatestRuleAppRevision("Revisions").Entities["Order"].Fields.Count);
				Assert.Equal(3, connection.GetSpecificRuleAppRevision(ruleApp.Guid, 1).Entities["Order"].Fields.Count);
				RuleApplicationDef released = connection.GetRuleAppByLabel(ruleApp.Guid, "Released");
				Assert.Equal(1, released.PublicRevision);
				Assert.Equal(3, released.Entities["Order"].Fields.Count);
			}
		}

		[Fact]
		public void CheckingOutARuleSetTogetherWithItsRuleAppChecksOutBoth()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				var controller = new RuleCatalogController(connection, RuleCatalogControllerMode.irAuthor);
				RuleApplicationDef ruleApp = OrderApp.Create();
				ruleApp.Name = "CheckOutWithApp";
				ruleApp.RuleSets.Add(new RuleSetDef("Checks"));
				ruleApp = connection.CreateRuleApplication(ruleApp, "");
				// The list holds the app and one of its rule sets, so both must show up as checked
				// out: two defs in all.
				controller.CheckOut(ruleApp, new List<RuleRepositoryDefBase> { ruleApp, ruleApp.RuleSets["Checks"] }, "");

				// The defs of every checkout set are flattened into one list of Guids.
				var checkedOut = connection.GetCheckoutSets(ruleApp).SelectMany(set => set.Defs).Select(def => def.Key.Guid).ToList();
				Assert.Equal(2, checkedOut.Count);
				Assert.Contains(ruleApp.Guid, checkedOut);
				Assert.Contains(ruleApp.RuleSets["Checks"].Guid, checkedOut);
			}
		}

		[Fact]
		public void UndoingOneRuleSetsCheckoutRevertsItAndKeepsAnotherCheckedOutRuleSetsSavedEdit()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleApplicationDef ruleApp = OrderApp.Create();
				ruleApp.Name = "UndoDefs";
				foreach (string name in new[] { "First", "Second" })
				{
					var ruleSet = new RuleSetDef(name);
					ruleSet.Rules.Add(new SimpleRuleDef("Large", "Total > 100"));
					ruleApp.RuleSets.Add(ruleSet);
				}
				ruleApp = connection.CreateRuleApplication(ruleApp, "");
				// This looks the rule up by full name in whichever def it is given. The same
				// lambda then reads the working copy, the copy UndoDefCheckout returns, and the
				// latest revision.
				Func<RuleApplicationDef, string, SimpleRuleDef> rule = (app, name) => (SimpleRuleDef)app.LookupItemByFullName("UndoDefs." + name + ".Large");
				connection.CheckoutDef(ruleApp, ruleApp.RuleSets["First"], "");
				connection.CheckoutDef(ruleApp, ruleApp.RuleSets["Second"], "");
				rule(ruleApp, "First").Condition.FormulaText = "Total > 200";
				rule(ruleApp, "Second").Condition.FormulaText = "Total > 300";
				// Both edits are saved before the undo. Undoing First must put its formula back to
				// "Total > 100" while Second keeps its saved "Total > 300" and stays the only
				// checked-out def.
				ruleApp = connection.UndoDefCheckout(connection.Save(ruleApp), ruleApp.RuleSets["First"], false);

				Assert.Equal("Total > 100", rule(ruleApp, "First").Condition.FormulaText);
				Assert.Equal("Total > 300", rule(ruleApp, "Second").Condition.FormulaText);
				Assert.Equal("Second", connection.GetCheckoutSets(ruleApp).Single().Defs.Single().Name);
				// Nothing was checked in, so the latest revision still holds the first formula.
				Assert.Equal("Total > 100", rule(connection.GetLatestRuleAppRevision(ruleApp.Guid), "First").Condition.FormulaText);
			}
		}

		[Fact]
		public void UndoingACheckoutSetGivesTheLatestCheckedInRevision()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleApplicationDef ruleApp = OrderApp.Create();
				ruleApp.Name = "UndoSet";
				ruleApp = connection.CreateRuleApplication(ruleApp, "");
				connection.CheckoutRuleApplication(ruleApp, true, "Discount");
				ruleApp.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));
				// The edit is saved before the whole set is undone. The app comes back with
				// Order's three fields and no checkout set.
				ruleApp = connection.UndoCheckoutSet(connection.Save(ruleApp), connection.GetCheckoutSets(ruleApp).Single(), false);

				Assert.Equal(3, ruleApp.Entities["Order"].Fields.Count);
				Assert.Empty(connection.GetCheckoutSets(ruleApp));
			}
		}

		[Fact]
		public void DeletingAUsersWorkspaceDropsTheCheckoutsAndTheSavedWorkingCopy()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				var controller = new RuleCatalogController(connection, RuleCatalogControllerMode.irAuthor);
				RuleApplicationDef ruleApp = OrderApp.Create();
				ruleApp.Name = "Workspace";
				ruleApp = connection.CreateRuleApplication(ruleApp, "");
				connection.CheckoutRuleApplication(ruleApp, true, "Discount");
				ruleApp.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));
				connection.Save(ruleApp);
				// The workspace deleted is the one of the connection's own user, the same user who
				// checked the app out.
				controller.DeleteWorkspace(controller.GetRuleAppInfoByGuid(ruleApp.Guid), connection.User);

				// The Discount field was only saved, never checked in, so the latest revision
				// still has three fields.
				Assert.Equal(3, connection.GetLatestRuleAppRevision(ruleApp.Guid).Entities["Order"].Fields.Count);
				Assert.Empty(connection.GetCheckoutSets(ruleApp));
			}
		}

		[Fact]
		public void AnUnknownRuleApplicationIsRefused()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				// An unknown name and an unknown Guid must both fail; ThrowsAny also accepts
				// subclasses of RuleException.
				Assert.ThrowsAny<RuleException>(() => connection.GetRuleAppRef("NoSuchApp"));
				Assert.ThrowsAny<RuleException>(() => connection.GetLatestRuleAppRevision(Guid.NewGuid()));
			}
		}
	}

	/// <summary>
	/// Rule sessions over rule applications in the stand-in catalog; each test starts behind the licence check.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class CatalogRuleSessionTests : IClassFixture<CatalogFixture>
	{
		private readonly CatalogFixture _catalog;

		public CatalogRuleSessionTests(CatalogFixture catalog)
		{
			_catalog = catalog;
			// xUnit builds a new instance for every test, so the licence is marked each time. The
			// shared collection stops these tests from running in parallel with other classes in
			// it.
			ServerLicence.MarkValidated();
		}

		/// <summary>
		/// Revision 1 (labelled Tested) gives a 5% discount, revision 2 a 10% one.
		/// </summary>
		[Fact]
		public void RuleSessionsRunTheLatestAGivenAndALabelledRevision()
		{
			using (RuleCatalogConnection connection = _catalog.Connect())
			{
				RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
				ruleApp.Name = "Discounts";
				ruleApp = connection.CreateRuleApplication(ruleApp, "5%");
				connection.CreateLabel("Tested", "");
				connection.ApplyLabel(ruleApp, "Tested");
				connection.CheckoutRuleApplication(ruleApp, true, "10%");
				((SetValueActionDef)ruleApp.LookupItemByFullName("Discounts.Order.CheckOrder.LargeOrder.SetDiscount")).Value.FormulaText = "Total * 0.1";
				// The edited def goes to Checkin with no Save first, and the 10% formula must
				// still land in revision 2.
				connection.Checkin(ruleApp, "10%");
			}

			// The connection is closed by now. Each session fetches the app itself with the
			// credentials in its reference.
			string uri = _catalog.Uri.ToString();
			// Total is 30 × 5 = 150. A reference with no revision or label runs the latest
			// revision, so the discount is 10% of it, 15.
			Assert.Equal(15m, Discount(new CatalogRuleApplicationReference(uri, "Discounts", CatalogFixture.Admin, CatalogFixture.Password)));
			// Revision 1 gives 5% of 150, which is 7.5.
			Assert.Equal(7.5m, Discount(new CatalogRuleApplicationReference(uri, "Discounts", CatalogFixture.Admin, CatalogFixture.Password, 1)));
			// The label Tested sits on revision 1, so the result must match the revision-1 result.
			Assert.Equal(7.5m, Discount(new CatalogRuleApplicationReference(uri, "Discounts", CatalogFixture.Admin, CatalogFixture.Password, "Tested")));
		}

		/// <summary>
		/// Runs one Order with Price 30 and Quantity 5 through the referenced app and returns its
		/// Discount.
		/// </summary>
		private static decimal Discount(CatalogRuleApplicationReference reference)
		{
			using (var session = new RuleSession(reference))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.ApplyRules();
				// Convert.ToDecimal keeps the assert independent of the numeric type ToObject
				// returns.
				return Convert.ToDecimal(order.Fields["Discount"].Value.ToObject());
			}
		}
	}
}
