using System;
using System.Linq;
using System.Xml.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Each test saves a current rule application, stamps an older FeatureVersion on the XML and
	/// loads it back, so only the version number says the file is old.
	/// </summary>
	public class UpgraderTests
	{
		private const string Ns = "http://www.ixbelix.com/XmlSchema/Schema";

		[Fact]
		public void OldFeatureVersionFileIsUpgradedOnLoad()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// Loading this formula from a version 72 file must rewrite it to GetName().
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Label", "GetAttribute(\"name\")", DataType.String));
			XDocument xml = AsFeatureVersion(ruleApp, 72);

			RuleApplicationDef loaded = RuleApplicationDef.LoadXml(xml.ToString());

			// LoadedFeatureVersion keeps the number read from the file, while FeatureVersion is
			// raised to the current one.
			Assert.Equal(72, loaded.LoadedFeatureVersion);
			Assert.Equal(RuleApplicationDef.CurrentFeatureVersion, loaded.FeatureVersion);
			Assert.Equal("GetName()", loaded.Entities["Order"].Fields["Label"].Calc.FormulaText);
			// Formulas without the old call must come through the upgrade unchanged.
			Assert.Equal("Price * Quantity", loaded.Entities["Order"].Fields["Total"].Calc.FormulaText);
		}

		[Theory]
		[InlineData(73, false)]
		[InlineData(74, true)]
		public void FileWithoutCollectionIndentSettingKeepsTheOldShapeOnlyBeforeVersion74(int featureVersion, bool expectedIndent)
		{
			XDocument xml = AsFeatureVersion(OrderApp.Create(), featureVersion);
			// With the setting absent, the default depends on the file's version: 73 loads as
			// false and 74 as true.
			xml.Root.Elements(XName.Get("IndentUnboundCollectionXml", Ns)).Remove();

			Assert.Equal(expectedIndent, RuleApplicationDef.LoadXml(xml.ToString()).IndentUnboundCollectionXml);
		}

		[Theory]
		[InlineData("true", CopyMode.ShallowCopy)]
		[InlineData("false", CopyMode.ByReference)]
		public void CreateNewLinkedToLinkedFlagBecomesCopyModeBeforeVersion102(string flag, CopyMode expected)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var ruleSet = new RuleSetDef("AddLines");
			ruleSet.Rules.Add(new AddCollectionMemberActionDef("Lines") { Name = "AddLine" });
			ruleApp.Entities["Order"].RuleElements.Add(ruleSet);
			XDocument xml = AsFeatureVersion(ruleApp, 101);
			XElement action = xml.Descendants(XName.Get("RuleElementDef", Ns)).Single(e => (string)e.Attribute("Name") == "AddLine");
			// Swaps the current CopyMode element for the older boolean flag: "true" must map to
			// ShallowCopy and "false" to ByReference.
			action.Elements(XName.Get("CopyMode", Ns)).Remove();
			action.Add(new XElement(XName.Get("CreateNewLinkedToLinked", Ns), flag));

			RuleApplicationDef loaded = RuleApplicationDef.LoadXml(xml.ToString());

			var loadedRuleSet = (RuleSetDef)loaded.Entities["Order"].RuleElements["AddLines"];
			Assert.Equal(expected, Assert.IsType<AddCollectionMemberActionDef>(loadedRuleSet.Rules[0]).CopyMode);
		}

		/// <summary>
		/// A missing FeatureVersion, a missing Guid or a root other than RuleApplicationDef fails
		/// schema validation. A FeatureVersion that is not a number passes the schema and fails
		/// later as a RuleException.
		/// </summary>
		[Theory]
		[InlineData("<RuleApplicationDef Guid='6f1c2b1e-0000-4000-8000-000000000001' />", typeof(XmlValidationException))]
		[InlineData("<RuleApplicationDef><FeatureVersion>50</FeatureVersion></RuleApplicationDef>", typeof(XmlValidationException))]
		[InlineData("<RuleDef Guid='6f1c2b1e-0000-4000-8000-000000000001'><FeatureVersion>50</FeatureVersion></RuleDef>", typeof(XmlValidationException))]
		[InlineData("<RuleApplicationDef Guid='6f1c2b1e-0000-4000-8000-000000000001'><FeatureVersion>fifty</FeatureVersion></RuleApplicationDef>", typeof(RuleException))]
		public void DocumentWithoutAUsableFeatureVersionIsRefused(string xml, Type expectedException)
		{
			// The exception is recorded rather than expected, so Assert.IsType can demand the
			// exact type and not a derived one.
			Exception ex = Record.Exception(() => RuleApplicationDef.LoadXml(xml));

			Assert.IsType(expectedException, ex);
		}

		[Fact]
		public void CircularReferenceBehindAnAcyclicFieldBecomesTemporaryBeforeVersion36()
		{
			// Order -> Customer -> Account -> Order forms a cycle, and Customer also has the
			// acyclic Address field beside it.
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Customer", DataType.Entity, "Customer"));
			var customer = new EntityDef("Customer");
			customer.Fields.Add(new FieldDef("Address", DataType.Entity, "Address"));
			customer.Fields.Add(new FieldDef("Account", DataType.Entity, "Account"));
			var address = new EntityDef("Address");
			address.Fields.Add(new FieldDef("City", DataType.String));
			var account = new EntityDef("Account");
			account.Fields.Add(new FieldDef("LastOrder", DataType.Entity, "Order"));
			ruleApp.Entities.Add(customer);
			ruleApp.Entities.Add(address);
			ruleApp.Entities.Add(account);

			RuleApplicationDef loaded = RuleApplicationDef.LoadXml(AsFeatureVersion(ruleApp, 35).ToString());

			Assert.Equal(StateLocation.TemporaryState, loaded.Entities["Account"].Fields["LastOrder"].StateLocation);
		}

		[Fact]
		public void EachVersion76WebServiceActionGetsItsOwnTimeoutAndRetry()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var ruleSet = new RuleSetDef("CallServices");
			foreach (string name in new[] { "A", "B", "C" })
				ruleSet.Rules.Add(new ExecuteWebServiceOperationActionDef(name));
			ruleApp.Entities["Order"].RuleElements.Add(ruleSet);
			XDocument xml = AsFeatureVersion(ruleApp, 76);
			// Only the web service actions write TimeoutMs, so this picks out A, B and C in order.
			var actions = xml.Descendants(XName.Get("RuleElementDef", Ns)).Where(e => e.Element(XName.Get("TimeoutMs", Ns)) != null).ToList();
			for (int i = 0; i < actions.Count; i++)
			{
				// Stripping the current elements leaves the legacy Attributes as the only source
				// of timeout and retry.
				actions[i].Elements().Where(e => e.Name.LocalName == "TimeoutMs" || e.Name.LocalName == "Retry").Remove();
				// A gets Timeout 1000 / Retry 1 and B gets 2000 / 2. C gets nothing and must fall
				// back to 60000 / 0.
				if (i < 2)
					actions[i].Add(XElement.Parse($"<Attributes xmlns='{Ns}'><anyType Kind='Legacy'><Collection><anyType Key='Timeout' Value='{(i + 1) * 1000}' /><anyType Key='Retry' Value='{i + 1}' /></Collection></anyType></Attributes>"));
			}

			var loaded = (RuleSetDef)RuleApplicationDef.LoadXml(xml.ToString()).Entities["Order"].RuleElements["CallServices"];

			Assert.Equal(new[] { "1000/1", "2000/2", "60000/0" }, loaded.Rules.Cast<ExecuteWebServiceOperationActionDef>().Select(a => a.TimeoutMs + "/" + a.Retry));
		}

		/// <summary>
		/// Only the version number is changed. Any older shape must be built by the caller.
		/// </summary>
		private static XDocument AsFeatureVersion(RuleApplicationDef ruleApp, int featureVersion)
		{
			XDocument xml = XDocument.Parse(ruleApp.GetXml());
			xml.Root.Element(XName.Get("FeatureVersion", Ns)).Value = featureVersion.ToString();
			return xml;
		}
	}
}
