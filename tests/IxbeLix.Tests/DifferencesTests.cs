using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Differences;
using Xunit;

namespace IxbeLix.Tests
{
	public class DifferencesTests
	{
		[Fact]
		public void ChangedFormulaIsReportedAsAModifiedField()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			edited.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * Quantity * 2";

			RuleRepositoryDifferenceMessageCollection messages = new DefComparer(original, edited).FindDifferences();

			RuleRepositoryDifferenceMessage message = Assert.Single(messages, m => m.DifferenceType == RuleRepositoryDifferenceType.Modified);
			Assert.Equal("Order.Total", message.AuthoringName);
			Assert.Equal(original.Entities["Order"].Fields["Total"].Guid, message.Guid);
			Assert.Contains("'Price * Quantity * 2'", message.Message);
		}

		[Fact]
		public void IdenticalCopiesHaveNoDifferences()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef copy = RuleApplicationDef.LoadXml(original.GetXml());

			Assert.Empty(new DefComparer(original, copy).FindDifferences());
		}

		[Fact]
		public void AddedAndRemovedFieldsAreReportedOnTheirEntity()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			EntityDef order = edited.Entities["Order"];
			order.Fields.Add(new FieldDef("Tax", DataType.Number));
			order.Fields.Remove(order.Fields["Quantity"]);

			var messages = new DefComparer(original, edited).FindDifferences()
				.Select(m => m.DifferenceType + ": " + m.Message).OrderBy(m => m);

			Assert.Equal(new[] { "Deleted: 'Quantity' was deleted from 'Order'", "Inserted: 'Tax' was inserted into 'Order'" }, messages);
		}
	}
}
