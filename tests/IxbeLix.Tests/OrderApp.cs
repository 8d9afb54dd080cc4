using System;
using System.IO;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;

namespace IxbeLix.Tests
{
	/// <summary>
	/// The rule application most tests start from: entity Order with Price, Quantity and the
	/// calculated Total "Price * Quantity".
	/// </summary>
	internal static class OrderApp
	{
		public static RuleApplicationDef Create()
		{
			var ruleApp = new RuleApplicationDef("OrderApp");
			var order = new EntityDef("Order");
			order.Fields.Add(new FieldDef("Price", DataType.Number));
			order.Fields.Add(new FieldDef("Quantity", DataType.Integer));
			order.Fields.Add(new FieldDef("Total", "Price * Quantity", DataType.Number));
			ruleApp.Entities.Add(order);
			return ruleApp;
		}

		/// <summary>
		/// The Order app with a Discount field and rule set CheckOrder, whose rule LargeOrder (Total > 100) sets
		/// Discount to Total * 0.05 and fires LargeOrderNotice "Large order of <%Total%>".
		/// </summary>
		public static RuleApplicationDef CreateWithDiscountRule()
		{
			RuleApplicationDef ruleApp = Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			var ruleSet = new RuleSetDef("CheckOrder");
			var rule = new SimpleRuleDef("LargeOrder", "Total > 100");
			rule.SubRules.Add(new SetValueActionDef("Discount", "Total * 0.05") { Name = "SetDiscount" });
			rule.SubRules.Add(new FireNotificationActionDef("LargeOrderNotice") { NotificationMessageText = "Large order of <%Total%>" });
			ruleSet.Rules.Add(rule);
			order.RuleElements.Add(ruleSet);
			return ruleApp;
		}

		/// <summary>
		/// A unique path under the temp folder; the caller deletes it.
		/// </summary>
		public static string TempPath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), "IxbeLix.Tests-" + Guid.NewGuid().ToString("N") + extension);
		}
	}
}
