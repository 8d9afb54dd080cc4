/*
 * Checks that an entity's state, read as XML or JSON, recreates the entity with its field values,
 * collection members and complex field parts, and that rules then run against it again. It also
 * covers empty fields read through implicit numeric conversions, copying session settings,
 * refusing an entity held twice, and matching numbers against a value list. Most tests build the
 * Order application from OrderApp and run it in one or two RuleSessions, and the state string is
 * the only thing passed from the first session to the second. xUnit makes a new instance for each
 * test, so the constructor writes a fresh file at a unique temp path and Dispose deletes it.
 */
using System;
using System.IO;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// An entity's state read out of one session and an entity created from it in another, as a caller passes
	/// state between sessions. Each test starts behind the licence check.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class EntityStateTests : IDisposable
	{
		/// <summary>
		/// A new path for each test instance, so tests that load the file by reference never share
		/// it.
		/// </summary>
		private readonly string _path = OrderApp.TempPath(".ruleapp");

		public EntityStateTests()
		{
			ServerLicence.MarkValidated();
			// The discount rule application is saved here for the tests that open a session
			// through FileSystemRuleApplicationReference; the other tests build their application
			// in memory.
			OrderApp.CreateWithDiscountRule().SaveToFile(_path);
		}

		public void Dispose()
		{
			File.Delete(_path);
		}

		[Theory]
		[InlineData(EntityStateType.Xml)]
		[InlineData(EntityStateType.Json)]
		public void EntityCreatedFromStateKeepsFieldValuesAndRulesApplyAgain(EntityStateType stateType)
		{
			string state;
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.ApplyRules();
				// At this point Quantity is 5, so Total is 30 * 5 = 150 and Discount is 7.5. The
				// second session's asserts expect 120 and 6, so those values must come from rules
				// run again there, not from the state.
				state = stateType == EntityStateType.Xml ? order.GetXml() : order.GetJson();
			}

			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				// The third argument picks the reader that matches how the state was written.
				Entity order = session.CreateEntity("Order", state, stateType);
				Assert.Equal(30m, Convert.ToDecimal(order.Fields["Price"].Value.ToObject()));
				Assert.Equal(5, Convert.ToInt32(order.Fields["Quantity"].Value.ToObject()));
				// With Quantity 4, Total is 30 * 4 = 120, which is above 100. LargeOrder therefore
				// sets Discount to 120 * 0.05 = 6 and fires one notification quoting the Total.
				order.Fields["Quantity"].SetValue(4);
				session.ApplyRules();

				Assert.Equal(120m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Equal(6m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
				// Single asserts there is exactly one notification from this session's run.
				Assert.Equal("Large order of 120", session.GetNotifications().Single().Message);
			}
		}

		[Fact]
		public void EntityStateCarriesCollectionMembersWithTheirFieldValues()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			line.Fields.Add(new FieldDef("Doubled", "Amount * 2", DataType.Number));
			ruleApp.Entities.Add(line);
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });

			string state;
			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				// The collection has to be cast to EntityCollection to take added members.
				var lines = (EntityCollection)order.Collections["Lines"];
				foreach (decimal amount in new[] { 3m, 4m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					lines.Add(member);
				}
				// No ApplyRules runs in this session; Doubled is checked only after the rules run
				// in the second session.
				state = order.GetXml();
			}

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order", state);
				session.ApplyRules();
				Collection lines = order.Collections["Lines"];

				// Members come back in the order they were added, 3 then 4, and Doubled is Amount
				// * 2, giving 6 and 8.
				Assert.Equal(new[] { 3m, 4m }, lines.Select(m => Convert.ToDecimal(m.Fields["Amount"].Value.ToObject())));
				Assert.Equal(new[] { 6m, 8m }, lines.Select(m => Convert.ToDecimal(m.Fields["Doubled"].Value.ToObject())));
			}
		}

		[Fact]
		public void ComplexFieldOfANewEntityTakesValuesFromTheSdkARuleAndXml()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			var addr = new FieldDef("Addr", DataType.Complex);
			addr.Fields.Add(new FieldDef("City", DataType.String));
			addr.Fields.Add(new FieldDef("Zip", DataType.Integer));
			order.Fields.Add(addr);
			order.Fields.Add(new FieldDef("Where", "Addr.City & \"-\" & Addr.Zip", DataType.String));
			// Explicit fire mode keeps SetCity out of ApplyRules, so City keeps the value the SDK
			// gave it until ExecuteRuleSet runs the rule set.
			var setCity = new RuleSetDef("SetCity") { FireMode = RuleSetFireMode.Explicit, RunMode = RuleSetRunMode.SequentialRunOnce };
			setCity.Rules.Add(new SetValueActionDef("Addr.City", "\"Rule city\"") { Name = "SetIt" });
			order.RuleElements.Add(setCity);

			using (var session = new RuleSession(ruleApp))
			{
				Entity o = session.CreateEntity("Order");
				o.Fields["Addr"].Fields["City"].SetValue("Oslo");
				o.Fields["Addr"].Fields["Zip"].SetValue(150);
				session.ApplyRules();
				// Where joins City and Zip with a dash: Oslo and 150 give Oslo-150.
				Assert.Equal("Oslo-150", o.Fields["Where"].Value.ToObject());
				o.ExecuteRuleSet("SetCity");
				// Checked straight after ExecuteRuleSet, with no further ApplyRules.
				Assert.Equal("Rule city-150", o.Fields["Where"].Value.ToObject());

				// A second Order built from XML state fills the complex field's parts from nested
				// elements: Bergen and 5003 give Bergen-5003.
				Entity x = session.CreateEntity("Order", "<Order><Addr><City>Bergen</City><Zip>5003</Zip></Addr></Order>", EntityStateType.Xml);
				session.ApplyRules();
				Assert.Equal("Bergen-5003", x.Fields["Where"].Value.ToObject());
			}
		}

		[Fact]
		public void EmptyNumberFieldReadsAsZeroDouble()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				// The field converts implicitly to double, and with no value set Price reads as 0.
				double price = session.CreateEntity("Order").Fields["Price"];
				Assert.Equal(0d, price);
			}
		}

		[Fact]
		public void EmptyFieldsReadAsZeroShortByteUintAndFloat()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity order = session.CreateEntity("Order");
				// Integer field Quantity and number field Price are read through implicit
				// conversions to short, byte, uint and float; each empty field gives that type's
				// zero.
				short s = order.Fields["Quantity"];
				byte b = order.Fields["Quantity"];
				uint u = order.Fields["Quantity"];
				float f = order.Fields["Price"];
				// Boxed values compare by type as well as value, so a zero of the wrong numeric
				// type would fail Equal.
				Assert.Equal(new object[] { (short)0, (byte)0, 0u, 0f }, new object[] { s, b, u, f });
			}
		}

		[Fact]
		public void CopiedSessionSettingsKeepTheTempFieldSetting()
		{
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				session.Settings.UseAuthoredTypeInformationForTempFields = false;
				// The copy is read, not the original, so the false setting has to be carried over
				// by Copy.
				Assert.False(session.Settings.Copy().UseAuthoredTypeInformationForTempFields);
			}
		}

		[Fact]
		public void JsonRefusesAnEntityHeldTwiceAsXmlDoes()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef orderDef = ruleApp.Entities["Order"];
			// Child and Kids both hold Orders, so the same Order can be put in both.
			orderDef.Fields.Add(new FieldDef("Child", DataType.Entity, "Order"));
			orderDef.Fields.Add(new FieldDef("Kids", DataType.Entity, "Order") { IsCollection = true });

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				Entity kid = session.CreateEntity("Order");
				order.Fields["Child"].SetValue(kid);
				((EntityCollection)order.Collections["Kids"]).Add(kid);
				// The kid sits in both Child and Kids, so XML and JSON both refuse the order with
				// the same message.
				Assert.Contains("referenced more than once", Assert.ThrowsAny<Exception>(() => order.GetXml()).Message);
				Assert.Contains("referenced more than once", Assert.ThrowsAny<Exception>(() => order.GetJson()).Message);

				((EntityCollection)kid.Collections["Kids"]).Add(kid);
				// Adding the kid to its own Kids collection makes it refer to itself, and its JSON
				// is refused the same way.
				Assert.Contains("referenced more than once", Assert.ThrowsAny<Exception>(() => kid.GetJson()).Message);
			}
		}

		[Fact]
		public void NumberWithTrailingZerosIsInItsFieldValueList()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var rates = new InlineValueListDef("Rates");
			rates.Items.Add(new ValueListItemDef("1.5"));
			rates.Items.Add(new ValueListItemDef("2"));
			ruleApp.DataElements.Add(rates);
			FieldDef price = ruleApp.Entities["Order"].Fields["Price"];
			price.ValueList = new ValueListReferenceDef("Rates");
			// LimitToValueListDef makes Price valid only when it matches an item in Rates, whose
			// items are 1.5 and 2.
			price.Constraints.Add(new LimitToValueListDef());

			using (var session = new RuleSession(ruleApp))
			{
				// 1.50 is valid after ApplyRules although its text differs from the item 1.5, so
				// the trailing zero does not stop the match.
				Entity order = session.CreateEntity("Order", "<Order><Price>1.50</Price></Order>");
				session.ApplyRules();
				Assert.True(order.Fields["Price"].IsValid);
				foreach (decimal value in new[] { 2.0m, 3m })
				{
					order.Fields["Price"].SetValue(value);
					session.ApplyRules();
					// 2.0 matches item 2, while 3 matches no item and makes Price invalid.
					Assert.Equal(value == 2.0m, order.Fields["Price"].IsValid);
				}
			}
		}
	}
}
