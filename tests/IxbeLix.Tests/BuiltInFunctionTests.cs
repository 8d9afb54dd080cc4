using System;
using System.Linq;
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
			// xUnit builds a new instance for each test, so this runs before every test.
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
			// The count 2 keeps only the first two members, 10 and 20. So 10 is found and 30, the
			// third member, is not.
			order.Fields.Add(new FieldDef("FirstTwoHaveTen", "IsInValueList(ToList(Lines, Amount, 2), 10)", DataType.Boolean));
			order.Fields.Add(new FieldDef("FirstTwoHaveThirty", "IsInValueList(ToList(Lines, Amount, 2), 30)", DataType.Boolean));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				var lines = (EntityCollection)orderEntity.Collections["Lines"];
				// The order of the amounts matters: the maximum count cuts the list by member
				// order.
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

		/// <summary>
		/// Evaluates each expression as a calculated field of the given type on a new Order with lines of the
		/// given amounts (collection Lines of Line, and an empty collection Empties), and returns the values.
		/// </summary>
		private static object[] Evaluate(DataType type, decimal[] lineAmounts, params string[] expressions)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			// Empties never gets members, so expressions can test behaviour on an empty
			// collection.
			order.Fields.Add(new FieldDef("Empties", DataType.Entity, "Line") { IsCollection = true });
			for (int i = 0; i < expressions.Length; i++)
				order.Fields.Add(new FieldDef("F" + i, expressions[i], type));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				foreach (decimal amount in lineAmounts)
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					((EntityCollection)orderEntity.Collections["Lines"]).Add(member);
				}
				session.ApplyRules();
				// The fields are named F0, F1, … in expression order, so value i belongs to
				// expression i.
				return expressions.Select((e, i) => orderEntity.Fields["F" + i].Value.ToObject()).ToArray();
			}
		}

		[Fact]
		public void IsWildcardMatchLetsTheStarTakeMoreCharacters()
		{
			// "*aab" on "aaab" needs the star to take the first "a". "BANANA" against "*na" shows
			// the match ignores case. "abc" against "*b" fails because the pattern must reach the
			// end of the text.
			Assert.Equal(new object[] { true, true, true, true, false },
				Evaluate(DataType.Boolean, new decimal[0], "IsWildcardMatch(\"aaab\", \"*aab\")", "IsWildcardMatch(\"banana\", \"*na\")",
					"IsWildcardMatch(\"aba\", \"*a\")", "IsWildcardMatch(\"BANANA\", \"*na\")", "IsWildcardMatch(\"abc\", \"*b\")"));
		}

		[Fact]
		public void ChildEntityExistsOverMembersOfTheTargetEntityTestsTheMembers()
		{
			// With amounts 10, 30 and 20, none exceeds 100 but two exceed 15. Empties has no
			// member, so it gives false even with no condition.
			Assert.Equal(new object[] { false, false, true },
				Evaluate(DataType.Boolean, new[] { 10m, 30m, 20m }, "ChildEntityExists(Line, Lines, Amount > 100)", "ChildEntityExists(Line, Empties)",
					"ChildEntityExists(Line, Lines, Amount > 15)"));
		}

		[Fact]
		public void ChildEntityExistsOverOneEntityOfTheTargetEntityTestsIt()
		{
			// GetFirst(Empties) yields no entity, so the check gives false rather than failing.
			Assert.Equal(new object[] { false, false, true },
				Evaluate(DataType.Boolean, new[] { 10m }, "ChildEntityExists(Line, GetFirst(Lines), Amount > 100)", "ChildEntityExists(Line, GetFirst(Empties))",
					"ChildEntityExists(Line, GetFirst(Lines), Amount > 5)"));
		}

		[Fact]
		public void MinOverTextMembersSkipsAMemberWithNoValue()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Code", DataType.String));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			order.Fields.Add(new FieldDef("Lowest", "Min(Lines, Code)", DataType.String));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				// The null entry leaves Code unset on the middle member. Min then compares only
				// "30" and "20".
				foreach (string code in new[] { "30", null, "20" })
				{
					Entity member = session.CreateEntity("Line");
					if (code != null)
						member.Fields["Code"].SetValue(code);
					((EntityCollection)orderEntity.Collections["Lines"]).Add(member);
				}
				session.ApplyRules();
				// The field is text, so the result is converted before it is compared with the
				// number 20.
				Assert.Equal(20m, Convert.ToDecimal(orderEntity.Fields["Lowest"].Value.ToObject()));
			}
		}

		[Fact]
		public void RoundDownAndRoundUpKeepValuesThatAreAlreadyRound()
		{
			// RoundDown(-1.231, 2) gives -1.24, so it moves toward the lower value, not toward
			// zero. Each result is converted to decimal so the boxed values compare equal.
			Assert.Equal(new object[] { 0.29m, 4.35m, 0.07m, -1.24m },
				Evaluate(DataType.Number, new decimal[0], "RoundDown(0.29, 2)", "RoundDown(4.35, 2)", "RoundUp(0.07, 2)", "RoundDown(-1.231, 2)")
					.Select(Convert.ToDecimal).Cast<object>().ToArray());
		}

		[Fact]
		public void ToDateWithYearAndMonthTakesTheFirstDay()
		{
			Assert.Equal(new DateTime(2024, 3, 1), Evaluate(DataType.Date, new decimal[0], "ToDate(2024, 3)")[0]);
		}

		[Fact]
		public void BankRoundWithOneArgumentRoundsToEvenWholeNumbers()
		{
			// 2.5 lies halfway between 2 and 3, and the even neighbour, 2, wins.
			Assert.Equal(2m, Convert.ToDecimal(Evaluate(DataType.Number, new decimal[0], "BankRound(2.5)")[0]));
		}

		[Fact]
		public void GetIndexGivesTheOneBasedPositionOfEntityCollectionMembers()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Idx", "GetIndex()", DataType.Integer));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			order.Fields.Add(new FieldDef("IndexSum", "Sum(Lines, GetIndex())", DataType.Integer));
			order.Fields.Add(new FieldDef("LastIndex", "GetIndex(GetLast(Lines))", DataType.Integer));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				var lines = (EntityCollection)orderEntity.Collections["Lines"];
				for (int i = 0; i < 3; i++)
					lines.Add(session.CreateEntity("Line"));
				session.ApplyRules();

				// The indexes are one-based: 1 + 2 + 3 = 6, and the last of three members is 3.
				Assert.Equal(6, Convert.ToInt32(orderEntity.Fields["IndexSum"].Value.ToObject()));
				Assert.Equal(3, Convert.ToInt32(orderEntity.Fields["LastIndex"].Value.ToObject()));
				Assert.Equal(new[] { 1, 2, 3 }, lines.Select(member => Convert.ToInt32(member.Fields["Idx"].Value.ToObject())));
			}
		}

		[Fact]
		public void ChildEntityExistsTwoEntityFieldsDownTestsTheLastField()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			var holder = new EntityDef("Holder");
			holder.Fields.Add(new FieldDef("Item", DataType.Entity, "Line"));
			ruleApp.Entities.Add(holder);
			var outer = new EntityDef("Outer");
			outer.Fields.Add(new FieldDef("Holder", DataType.Entity, "Holder"));
			ruleApp.Entities.Add(outer);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Outer", DataType.Entity, "Outer"));
			// The path runs Order → Outer → Holder → Item, so only the Item field at the end
			// decides the answer.
			order.Fields.Add(new FieldDef("HasLine", "ChildEntityExists(Line, Outer)", DataType.Boolean));

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				Entity outerEntity = session.CreateEntity("Outer");
				Entity holderEntity = session.CreateEntity("Holder");
				orderEntity.Fields["Outer"].SetValue(outerEntity);
				outerEntity.Fields["Holder"].SetValue(holderEntity);
				session.ApplyRules();
				// Holder is set but Item is not, so no Line exists yet.
				Assert.False((bool)orderEntity.Fields["HasLine"].Value.ToObject());

				holderEntity.Fields["Item"].SetValue(session.CreateEntity("Line"));
				// Rules are applied again so HasLine is recalculated after Item is set.
				session.ApplyRules();
				Assert.True((bool)orderEntity.Fields["HasLine"].Value.ToObject());
			}
		}
	}
}
