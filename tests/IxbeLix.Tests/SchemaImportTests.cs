using System.IO;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.ViewsAndControllers;
using Xunit;

namespace IxbeLix.Tests
{
	public class SchemaImportTests
	{
		private const string OrderXsd =
			"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>" +
			"<xs:element name='Order'><xs:complexType><xs:sequence>" +
			"<xs:element name='Price' type='xs:decimal'/>" +
			"<xs:element name='Quantity' type='xs:int'/>" +
			"<xs:element name='Note' type='xs:string' minOccurs='0'/>" +
			"</xs:sequence></xs:complexType></xs:element>" +
			"</xs:schema>";

		[Fact]
		public void ImportedXsdElementBecomesAnEntityWithTypedFields()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			var schemaDef = new XmlSchemaDef("OrderSchema");
			ruleApp.EndPoints.Add(schemaDef);
			var controller = new XmlSchemaDefController(schemaDef);
			string path = OrderApp.TempPath(".xsd");
			try
			{
				File.WriteAllText(path, OrderXsd);
				controller.Import(path);
				controller.CheckAllSelectedDependentEntities(schemaDef.EntityDefsInfo.EntityDefInfos.Single(e => e.Name == "Order"));
				controller.Apply();
			}
			finally
			{
				File.Delete(path);
			}

			EntityDef order = ruleApp.Entities["Order"];
			Assert.NotNull(order);
			Assert.Equal(new[] { "Price", "Quantity", "Note" }, order.Fields.Cast<FieldDef>().Select(f => f.Name));
			Assert.Equal(DataType.Number, order.Fields["Price"].DataType);
			Assert.Equal(DataType.Integer, order.Fields["Quantity"].DataType);
			Assert.Equal(DataType.String, order.Fields["Note"].DataType);
			Assert.Empty(ruleApp.Validate());
		}

		[Fact]
		public void SelectingAnEntitySelectsTheEntitiesItsFieldsReferTo()
		{
			const string xsd =
				"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>" +
				"<xs:complexType name='CustomerType'><xs:sequence><xs:element name='Name' type='xs:string'/></xs:sequence></xs:complexType>" +
				"<xs:complexType name='OrderType'><xs:sequence><xs:element name='Customer' type='CustomerType'/></xs:sequence></xs:complexType>" +
				"<xs:element name='Order' type='OrderType'/>" +
				"</xs:schema>";
			var schemaDef = new XmlSchemaDef("OrderSchema");
			new RuleApplicationDef("Imported").EndPoints.Add(schemaDef);
			var controller = new XmlSchemaDefController(schemaDef);
			string path = OrderApp.TempPath(".xsd");
			try
			{
				File.WriteAllText(path, xsd);
				controller.Import(path);
			}
			finally
			{
				File.Delete(path);
			}
			EntityDefInfo[] infos = schemaDef.EntityDefsInfo.EntityDefInfos.Cast<EntityDefInfo>().ToArray();
			Assert.All(infos, e => Assert.False(e.IsSelected));

			controller.CheckAllSelectedDependentEntities(infos.Single(e => e.Name == "OrderType"));

			Assert.True(infos.Single(e => e.Name == "CustomerType").IsSelected);
		}

		[Fact]
		public void ImportOfAMissingFileThrowsRuleException()
		{
			var schemaDef = new XmlSchemaDef("OrderSchema");
			new RuleApplicationDef("Imported").EndPoints.Add(schemaDef);

			Assert.Throws<RuleException>(() => new XmlSchemaDefController(schemaDef).Import(OrderApp.TempPath(".xsd")));
		}
	}
}
