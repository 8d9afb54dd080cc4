using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IxbeLix.Repository;
using IxbeLix.Repository.Licensing;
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
		private readonly string _path = OrderApp.TempPath(".ruleapp");

		public RuleSessionTests()
		{
			var validator = LicenseValidator.Instance;
			var validated = (List<LicenseKeyType>)typeof(LicenseValidator)
				.GetField("_validatedProducts", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(validator);
			typeof(LicenseValidator).GetField("_cacheExpirationDateTime", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(validator, (DateTime?)DateTime.Now.AddHours(1));
			lock (validated)
				validated.Add(LicenseKeyType.irServer);

			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			var ruleSet = new RuleSetDef("CheckOrder");
			var rule = new SimpleRuleDef("LargeOrder", "Total > 100");
			rule.SubRules.Add(new SetValueActionDef("Discount", "Total * 0.05") { Name = "SetDiscount" });
			rule.SubRules.Add(new FireNotificationActionDef("LargeOrderNotice") { NotificationMessageText = "Large order of <%Total%>" });
			ruleSet.Rules.Add(rule);
			order.RuleElements.Add(ruleSet);
			ruleApp.SaveToFile(_path);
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
				session.ApplyRules();

				Assert.Equal(50m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Empty(session.GetNotifications());
				order.Fields["Price"].SetValue(40m);
				session.ApplyRules();
				Assert.Equal(200m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Single(session.GetNotifications());
			}
		}
	}
}
