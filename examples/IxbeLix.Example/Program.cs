// The example: does a caller's part and no more. It builds a small rule application in code, saves it to a
// .ruleapp file, loads it back through the Repository's XML reader and runs it in a RuleSession.
// usage: mono IxbeLix.Example.exe [price] [quantity]
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;

namespace IxbeLix.Example
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			decimal price = args.Length > 0 ? decimal.Parse(args[0], CultureInfo.InvariantCulture) : 12.5m;
			int quantity = args.Length > 1 ? int.Parse(args[1], CultureInfo.InvariantCulture) : 10;

			// 1. A rule application with one entity: two fields, a calculated field and a rule set whose rule
			// sets a value and fires a notification. Every rule element, actions too, is named.
			var ruleApp = new RuleApplicationDef("OrderApp");
			var order = new EntityDef("Order");
			order.Fields.Add(new FieldDef("Price", DataType.Number));
			order.Fields.Add(new FieldDef("Quantity", DataType.Integer));
			order.Fields.Add(new FieldDef("Total", "Price * Quantity", DataType.Number));
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			var ruleSet = new RuleSetDef("CheckOrder");
			var rule = new SimpleRuleDef("LargeOrder", "Total > 100");
			rule.SubRules.Add(new SetValueActionDef("Discount", "Total * 0.05") { Name = "SetDiscount" });
			rule.SubRules.Add(new FireNotificationActionDef("LargeOrderNotice") { NotificationMessageText = "Large order of <%Total%>" });
			ruleSet.Rules.Add(rule);
			order.RuleElements.Add(ruleSet);
			ruleApp.Entities.Add(order);

			// 2. Save it and load it back.
			string path = Path.Combine(Path.GetTempPath(), "OrderApp.ruleapp");
			ruleApp.SaveToFile(path);
			Console.WriteLine("Saved " + path);
			RuleApplicationDef loaded = RuleApplicationDef.Load(path);
			EntityDef loadedOrder = loaded.Entities["Order"];
			Console.WriteLine("Loaded {0}: entity {1} with fields {2}; rule sets {3}", loaded.Name, loadedOrder.Name,
				string.Join(", ", loadedOrder.Fields.Cast<FieldDef>().Select(f => f.Name)),
				string.Join(", ", loadedOrder.RuleElements.Cast<RuleElementDef>().Select(r => r.Name)));

			// 3. Run it in a rule session.
			try
			{
				using (var session = new RuleSession(new FileSystemRuleApplicationReference(path)))
				{
					Entity entity = session.CreateEntity("Order");
					entity.Fields["Price"].SetValue(price);
					entity.Fields["Quantity"].SetValue(quantity);
					session.ApplyRules();
					foreach (Field field in entity.Fields)
						Console.WriteLine("{0} = {1}", field.Name, field.Value);
					foreach (Notification notification in session.GetNotifications())
						Console.WriteLine("Notification {0}: {1}", notification.Name, notification.Message);
				}
				return 0;
			}
			catch (IxbeLixLicenseException ex)
			{
				Console.Error.WriteLine("The licence check refused the rule session: " + ex.Message);
				return 2;
			}
		}
	}
}
