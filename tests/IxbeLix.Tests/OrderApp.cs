using System;
using System.IO;
using IxbeLix.Repository;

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
		/// A unique path under the temp folder; the caller deletes it.
		/// </summary>
		public static string TempPath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), "IxbeLix.Tests-" + Guid.NewGuid().ToString("N") + extension);
		}
	}
}
