using IxbeLix.Repository;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Built-in functions of the rule language, run in a rule session as rules use them. Each test starts
	/// behind the licence check: it marks the Server product as validated in LicenseValidator.Instance itself.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class BuiltInFunctionTests
	{
		public BuiltInFunctionTests()
		{
			ServerLicence.MarkValidated();
		}

		[Fact]
		public void ToListGathersMemberValuesInMemberOrderUpToTheMaximumCount()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			order.Fields.Add(new FieldDef("HasThirty", "IsInValueList(ToList(Lines, Amount), 30)", DataType.Boolean));
			order.Fields.Add(new FieldDef("FirstTwoHaveTen", "IsInValueList(ToList(Lines, Amount, 2), 10)", DataType.Boolean));
			order.Fields.Add(new FieldDef("FirstTwoHaveThirty", "IsInValueList(ToList(Lines, Amount, 2), 30)", DataType.Boolean));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				var lines = (EntityCollection)orderEntity.Collections["Lines"];
				foreach (decimal amount in new[] { 10m, 20m, 30m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					lines.Add(member);
				}
				session.ApplyRules();

				Assert.True((bool)orderEntity.Fields["HasThirty"].Value.ToObject());
				Assert.True((bool)orderEntity.Fields["FirstTwoHaveTen"].Value.ToObject());
				Assert.False((bool)orderEntity.Fields["FirstTwoHaveThirty"].Value.ToObject());
			}
		}
	}
}
