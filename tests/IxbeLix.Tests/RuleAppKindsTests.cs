/*
 * Each test builds a rule application, mostly from OrderApp.Create, adds one kind of element, and
 * reads it back through SavedAndLoaded (a temporary .ruleapp file) or through GetXml and LoadXml
 * in memory. It then checks that the loaded copy keeps the element's type and contents. Tests that
 * also run rules call ServerLicence.MarkValidated before opening a RuleSession on the loaded or
 * built def. The class joins a shared xUnit collection, so it never runs in parallel with other
 * classes that touch the same licence state. RatesTable supplies a decision table and, separately,
 * its version.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using IxbeLix.Repository;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Rule applications holding each kind of element validate, save, load back and copy as the plain one does.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RuleAppKindsTests
	{
		/// <summary>
		/// XML namespace of a saved rule application; XName.Get needs it, because looking up a
		/// local name alone finds no element in the namespaced document.
		/// </summary>
		private const string Ns = "http://www.ixbelix.com/XmlSchema/Schema";

		[Fact]
		public void DataElementsSaveLoadBackAndAnswerFromTheLoadedCopy()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var table = new TableDef("Rates", TableSourceType.Inline);
			// One string column holding the single row "A", which is read back as Rows[0][0] after
			// loading.
			table.TableSettings.InlineDataTable.Columns.Add("Code", typeof(string));
			table.TableSettings.InlineDataTable.Rows.Add("A");
			var colours = new InlineValueListDef("Colours");
			colours.Items.Add(new ValueListItemDef("Red"));
			colours.Items.Add(new ValueListItemDef("Blue"));
			ruleApp.DataElements.Add(table);
			ruleApp.DataElements.Add(colours);
			ruleApp.DataElements.Add(new XmlDocumentDef("Doc", new XmlDocumentSettings(XmlDocumentSourceType.Inline, "<a/>")));
			// Validating before saving makes a failure point at the def rather than at the save
			// and load.
			Assert.Empty(ruleApp.Validate());
			RuleApplicationDef loaded = SavedAndLoaded(ruleApp);

			Assert.Equal("A", ((TableDef)loaded.DataElements["Rates"]).TableSettings.InlineDataTable.Rows[0][0]);
			Assert.Equal("<a/>", ((XmlDocumentDef)loaded.DataElements["Doc"]).Settings.InlineXml);
			// Marks the licence validated so the session below can be opened.
			ServerLicence.MarkValidated();
			// The value list must come back with its items in the order they were added, Red then
			// Blue.
			using (var session = new RuleSession(new InMemoryRuleApplicationReference(loaded)))
				Assert.Equal(new[] { "Red", "Blue" }, session.Data.GetValueList("Colours").Select(i => i.Value));
		}

		[Fact]
		public void EveryOtherDataElementKindLoadsBack()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var folder = new DataFolderDef("Folder");
			folder.DataElements.Add(new SqlQueryDef("Query"));
			ruleApp.DataElements.Add(folder);
			ruleApp.DataElements.Add(new SqlValueListDef("SqlList"));
			ruleApp.DataElements.Add(new XPathQueryDef("XPath"));
			var rest = new RestOperationDef("Rest");
			rest.Inputs.Add(new RestOperationInputParameterDef("Id", DataType.Integer));
			ruleApp.DataElements.Add(rest);
			ruleApp.DataElements.Add(new ListDef("List"));

			// Round trip through the XML string only, with no file involved.
			RuleApplicationDef loaded = RuleApplicationDef.LoadXml(ruleApp.GetXml());

			// A data element inside a folder is reached through the folder's own DataElements, not
			// the application's.
			Assert.IsType<SqlQueryDef>(((DataFolderDef)loaded.DataElements["Folder"]).DataElements["Query"]);
			Assert.IsType<SqlValueListDef>(loaded.DataElements["SqlList"]);
			Assert.IsType<XPathQueryDef>(loaded.DataElements["XPath"]);
			Assert.Equal("Id", ((RestOperationDef)loaded.DataElements["Rest"]).Inputs[0].Name);
			Assert.IsType<ListDef>(loaded.DataElements["List"]);
		}

		[Fact]
		public void RuleSetHoldingALanguageRuleSavesLoadsAndRuns()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			// The assertions assume Total is Price times Quantity: with 30 and 5 that is 150,
			// which passes the condition and gives 150 * 0.05 = 7.5.
			var rule = new SimpleRuleDef("LargeOrder", "Total > 100");
			rule.SubRules.Add(new SetValueActionDef("Discount", "Total * 0.05") { Name = "SetDiscount" });
			var ruleSet = new RuleSetDef("CheckOrder");
			ruleSet.Rules.Add(new LanguageRuleDef("LargeOrder") { RuleElement = rule });
			order.RuleElements.Add(ruleSet);
			Assert.Empty(ruleApp.Validate());
			RuleApplicationDef loaded = SavedAndLoaded(ruleApp);

			var languageRule = Assert.IsType<LanguageRuleDef>(((RuleSetDef)loaded.Entities["Order"].RuleElements["CheckOrder"]).Rules[0]);
			Assert.Equal("Total > 100", Assert.IsType<SimpleRuleDef>(languageRule.RuleElement).ConditionExpression);
			ServerLicence.MarkValidated();
			using (var session = new RuleSession(loaded))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Price"].SetValue(30m);
				entity.Fields["Quantity"].SetValue(5);
				session.ApplyRules();
				// Converting through ToObject and Convert.ToDecimal keeps the comparison from
				// depending on the boxed numeric type.
				Assert.Equal(7.5m, Convert.ToDecimal(entity.Fields["Discount"].Value.ToObject()));
			}
		}

		[Fact]
		public void IndependentRuleSetLoadsFromAFileAndRuns()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));
			var ruleSet = new RuleSetDef("ApplyDiscount");
			// An entity-typed parameter on an application-level rule set; after loading, the test
			// checks that this rule set counts as independent.
			ruleSet.Parameters.Add(new RuleSetParameterDef("Order") { DataType = DataType.Entity, DataTypeEntityName = "Order" });
			ruleSet.Rules.Add(new SetValueActionDef("Order.Discount", "Order.Total * 0.1") { Name = "SetDiscount" });
			ruleApp.RuleSets.Add(ruleSet);
			RuleApplicationDef loaded = SavedAndLoaded(ruleApp);

			Assert.True(((RuleSetDef)loaded.RuleSets["ApplyDiscount"]).IsIndependent);
			ServerLicence.MarkValidated();
			using (var session = new RuleSession(loaded))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				// Total 30 * 5 = 150, so the discount is 150 * 0.1 = 15.
				session.ExecuteIndependentRuleSet("ApplyDiscount", order);
				Assert.Equal(15m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
				order.Fields["Price"].SetValue(10m);
				// The second way in: create the rule set, then execute it. With price 10 the total
				// is 50, so the discount is 5.
				session.CreateIndependentRuleSet("ApplyDiscount").Execute(order);
				Assert.Equal(5m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
			}
		}

		[Fact]
		public void AppWithoutEntitiesDataElementsOrEndPointsLoadsBack()
		{
			// Built without OrderApp, so the application has only a rule set with one number
			// parameter.
			var ruleApp = new RuleApplicationDef("RatesApp");
			var ruleSet = new RuleSetDef("Rates");
			ruleSet.Parameters.Add(new RuleSetParameterDef("Rate") { DataType = DataType.Number });
			ruleApp.RuleSets.Add(ruleSet);

			RuleApplicationDef loaded = SavedAndLoaded(ruleApp);

			Assert.Equal("RatesApp", loaded.Name);
			Assert.Equal("Rate", ((RuleSetDef)loaded.RuleSets["Rates"]).Parameters[0].Name);
		}

		[Fact]
		public void ExportedInternalSchemaFileLoadsAsAnXmlSchema()
		{
			string path = OrderApp.TempPath(".xsd");
			try
			{
				// The file is deleted in the finally block even when the export or an assertion
				// fails.
				OrderApp.Create().ExportInternalSchemaToXsd(new FileInfo(path), false);

				// A null handler makes XmlSchema.Read throw on schema errors, so reading the file
				// also checks that it is a valid schema; the schema must then declare a top-level
				// Order element.
				using (var reader = XmlReader.Create(path))
					Assert.Contains(XmlSchema.Read(reader, null).Items.OfType<XmlSchemaElement>(), e => e.Name == "Order");
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void TooNewFileLoadsOnlyWhileItHoldsNoElementThisVersionDoesNotKnow()
		{
			XDocument xml = XDocument.Parse(OrderApp.CreateWithDiscountRule().GetXml());
			// Raises the saved feature version one step above what this code supports; the load
			// must still succeed.
			xml.Root.Element(XName.Get("FeatureVersion", Ns)).Value = (RuleApplicationDef.CurrentFeatureVersion + 1).ToString();
			Assert.Equal("OrderApp", RuleApplicationDef.LoadXml(xml.ToString()).Name);

			// An element unknown to this version, placed before Entities, is what turns the newer
			// file into a load failure.
			xml.Root.Element(XName.Get("Entities", Ns)).AddBeforeSelf(new XElement(XName.Get("FutureSetting", Ns), "on"));

			Assert.Throws<InvalidIxbeLixVersionException>(() => RuleApplicationDef.LoadXml(xml.ToString()));
		}

		[Fact]
		public void VersionedCompatibilityDecisionTableWithTwoActionColumnsRuns()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Rate", DataType.Number));
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			DecisionTableDef table = RatesTable();
			// The version also comes from RatesTable, so it sets the same values as the base
			// table.
			table.Versions.Add(new RuleElementVersion { Name = "Rates2020", EffectiveDate = new DateTime(2020, 1, 1), RuleElement = RatesTable() });
			var ruleSet = new RuleSetDef("SetRates");
			ruleSet.Rules.Add(table);
			order.RuleElements.Add(ruleSet);

			ServerLicence.MarkValidated();
			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				session.ApplyRules();
				// The base table and its version both set 1, so the assertion only shows that a
				// versioned compatibility-mode table with two action columns runs and fills both
				// fields.
				Assert.Equal(new[] { 1m, 1m }, new[] { "Rate", "Discount" }.Select(f => Convert.ToDecimal(entity.Fields[f].Value.ToObject())));
			}
		}

		/// <summary>
		/// A compatibility-mode table of one row with no condition that sets Rate and Discount to 1.
		/// </summary>
		private static DecisionTableDef RatesTable()
		{
			var table = new DecisionTableDef { Name = "Rates", UseCompatibilityMode = true };
			var row = new DecisionDef();
			// Each field gets its own action column holding a single value of 1.
			foreach (string field in new[] { "Rate", "Discount" })
			{
				var column = new ActionDimensionDef { FieldName = field, ActionValues = new ActionValueDefCollection() };
				var value = new ActionValueDef();
				value.Tokens[Literals.Value] = "1";
				column.ActionValues.Add(value);
				table.Actions.Add(column);
				// The row refers to each column's value by DimensionID and ValueID, so the one row
				// sets both fields.
				row.ActionNodes.Add(new ActionNodeDef(column.DimensionID, value.ValueID));
			}
			table.Decisions.Add(row);
			return table;
		}

		/// <summary>
		/// Saves to a temporary file and loads it back, deleting the file in the finally block
		/// whether or not loading throws.
		/// </summary>
		private static RuleApplicationDef SavedAndLoaded(RuleApplicationDef ruleApp)
		{
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				ruleApp.SaveToFile(path);
				return RuleApplicationDef.Load(path);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}
