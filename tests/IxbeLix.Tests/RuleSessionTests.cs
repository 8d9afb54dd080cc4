using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// A rule session over a saved rule application, as a caller runs one. Each test starts behind the licence check:
	/// it marks the Server product as validated in LicenseValidator.Instance itself.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RuleSessionTests : IDisposable
	{
		/// <summary>
		/// Each test instance gets its own temporary path, so the rule application file is written
		/// fresh per test and deleted in Dispose.
		/// </summary>
		private readonly string _path = OrderApp.TempPath(".ruleapp");

		public RuleSessionTests()
		{
			// Must run before any RuleSession is built, since the session sits behind the licence
			// check. The shared collection keeps xUnit from running these tests in parallel with
			// others that touch the same validator.
			ServerLicence.MarkValidated();
			OrderApp.CreateWithDiscountRule().SaveToFile(_path);
		}

		public void Dispose()
		{
			File.Delete(_path);
		}

		[Fact]
		public void AppliedRulesCalculateSetValuesAndFireNotifications()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.ApplyRules();

				// With Price 30 and Quantity 5, Total is 30 × 5 = 150. The Discount of 7.5 is 5%
				// of that.
				Assert.Equal(150m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Equal(7.5m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
				Assert.Equal("Large order of 150", session.GetNotifications().Single().Message);
			}
		}

		[Fact]
		public void RuleWhoseConditionFailsLeavesValuesAndNotificationsAlone()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(10m);
				order.Fields["Quantity"].SetValue(5);
				// With Price 10 and Quantity 5, Total is 50: below the large-order condition, so
				// no notification. Raising Price to 40 gives 200, and the same session then fires
				// it.
				session.ApplyRules();

				Assert.Equal(50m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Empty(session.GetNotifications());
				order.Fields["Price"].SetValue(40m);
				session.ApplyRules();
				Assert.Equal(200m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Single(session.GetNotifications());
			}
		}

		[Fact]
		public void FieldWithoutAValueEqualsNoOtherValue()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");

				// Before ApplyRules, Discount holds no value, and an empty value is not equal even
				// to 0.
				Assert.False(order.Fields["Discount"].Value.Equals(0m));
			}
		}

		[Fact]
		public void GetElementWithAnUnknownEntityIdReturnsNull()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				session.CreateEntity("Order");
				// The number after "Order:" is the entity id. The first entity created in the
				// session is 1, and an id with no entity gives null rather than throwing.
				Assert.NotNull(session.GetElement("Order:1/Total"));
				Assert.Null(session.GetElement("Order:9/Total"));
			}
		}

		[Fact]
		public void NotificationGivesTheValuesOfTheFieldsInItsMessage()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.ApplyRules();

				Assert.Equal(150m, Convert.ToDecimal(session.GetNotifications().Single()["Total"]));
			}
		}

		[Fact]
		public void EventsReportRuleValueChangesAndANotificationFiredAgainWithItsNewMessage()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				// With Price 1, Total equals Quantity. 120 fires the notification, 50 clears it,
				// 200 fires it again.
				session.Settings.LogOptions = EngineLogOptions.RuleValues;
				var ruleChanges = new List<string>();
				var notifications = new List<string>();
				session.Events.RuleValueChanged += (sender, e) => ruleChanges.Add(e.Message.ElementId);
				session.Events.NotificationChanged += (sender, e) => notifications.Add(e.Message.Notification.Message);
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(1m);
				foreach (int quantity in new[] { 120, 50, 200 })
				{
					order.Fields["Quantity"].SetValue(quantity);
					session.ApplyRules();
				}

				Assert.Equal("Large order of 200", session.GetNotifications().Single().Message);
				// The middle entry is raised when the notification is cleared at quantity 50, and
				// it still carries the old message. That makes three NotificationChanged events
				// for three applies.
				Assert.Equal(new[] { "Large order of 120", "Large order of 120", "Large order of 200" }, notifications);
				// LastRuleExecutionLog covers only the most recent ApplyRules, so it holds just
				// the change made at 200.
				Assert.Contains("Large order of 200", session.LastRuleExecutionLog.NotificationChanges.Single().Description);
				// The rule's condition flips on every apply (true, false, true), so its value
				// changes, and is reported, three times.
				Assert.Equal(Enumerable.Repeat("Order:1/CheckOrder/LargeOrder", 3), ruleChanges);
			}
		}

		[Fact]
		public void NotificationFiredAgainGivesItsNewValues()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(1m);
				foreach (int quantity in new[] { 150, 50, 300, 320 })
				{
					order.Fields["Quantity"].SetValue(quantity);
					session.ApplyRules();
					// Totals of 300 and then 320 both keep the notification fired. The check shows
					// its values follow the latest Total rather than the one from when it first
					// fired.
					if (quantity > 100) Assert.Equal(quantity, Convert.ToDecimal(session.GetNotifications().Single()["Total"]));
				}
			}
		}

		[Fact]
		public void GetElementPastTheEndOfACollectionReturnsNull()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			using (var session = new RuleSession(ruleApp))
			{
				((EntityCollection)session.CreateEntity("Order").Collections["Lines"]).Add(session.CreateEntity("Line"));
				// Collection indexes start at 1: with one member, index 1 resolves, and an index
				// past the end gives null.
				Assert.NotNull(session.GetElement("Order:1/Lines[1]"));
				Assert.Null(session.GetElement("Order:1/Lines[9]"));
			}
		}

		[Fact]
		public void RuleValueChangedIsRaisedOnSubscribingAlone()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				var ruleChanges = new List<string>();
				// LogOptions is left unset here; subscribing to the event is enough for it to be
				// raised.
				session.Events.RuleValueChanged += (sender, e) => ruleChanges.Add(e.Message.ElementId);
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(1m);
				foreach (int quantity in new[] { 120, 50 })
				{
					order.Fields["Quantity"].SetValue(quantity);
					session.ApplyRules();
				}
				Assert.Equal(Enumerable.Repeat("Order:1/CheckOrder/LargeOrder", 2), ruleChanges);
			}
		}

		[Fact]
		public void RefreshFieldsWithChildrenShowsChangedMembersOfACollectionThatAlsoGrew()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var item = new EntityDef("Item");
			item.Fields.Add(new FieldDef("Name", DataType.String));
			ruleApp.Entities.Add(item);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Items", DataType.Entity, "Item") { IsCollection = true });
			// Label quotes and joins the item names, so it shows whether the entity sees the bound
			// object's current members.
			order.Fields.Add(new FieldDef("Label", "Concat(\"\", ToList(Items, Name))", DataType.String));
			var refresh = new RefreshFieldsActionDef("RefreshItems") { IncludeChildren = true };
			refresh.FieldNames.Add("Items");
			// Explicit fire mode means this rule set runs only through ExecuteRuleSet, not as part
			// of ApplyRules.
			order.RuleElements.Add(new RuleSetDef("Refresh") { FireMode = RuleSetFireMode.Explicit, RunMode = RuleSetRunMode.SequentialRunOnce, Rules = { refresh } });

			using (var session = new RuleSession(ruleApp))
			{
				var basket = new SessionJobTests.Basket { Items = new List<SessionJobTests.Product> { new SessionJobTests.Product { Name = "desk" } } };
				Entity entity = session.CreateEntity("Order", basket);
				session.ApplyRules();
				// Both a changed member and a new member go unseen until the refresh.
				// IncludeChildren makes it pick up both.
				basket.Items[0].Name = "bed";
				basket.Items.Add(new SessionJobTests.Product { Name = "rug" });
				entity.ExecuteRuleSet("Refresh");
				Assert.Equal("\"bed\",\"rug\"", entity.Fields["Label"].Value.ToString());
			}
		}
	}
}
