using System.IO;
using System.Linq;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Constraints;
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
				// Import reads from a file path, so the XSD goes to a temporary file that is
				// removed even if Import throws.
				File.WriteAllText(path, OrderXsd);
				controller.Import(path);
				// Nothing is selected after Import. Only selected entities are created by Apply,
				// so Order must be selected first.
				controller.CheckAllSelectedDependentEntities(schemaDef.EntityDefsInfo.EntityDefInfos.Single(e => e.Name == "Order"));
				controller.Apply();
			}
			finally
			{
				File.Delete(path);
			}

			EntityDef order = ruleApp.Entities["Order"];
			Assert.NotNull(order);
			// Field order follows the xs:sequence. Note is still a field although minOccurs is 0.
			Assert.Equal(new[] { "Price", "Quantity", "Note" }, order.Fields.Cast<FieldDef>().Select(f => f.Name));
			// xs:decimal maps to Number and xs:int to Integer.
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
			// Named complex types become entities under their type names, all unselected after
			// import.
			Assert.All(infos, e => Assert.False(e.IsSelected));

			// Selecting OrderType also selects CustomerType, which its Customer field refers to.
			controller.CheckAllSelectedDependentEntities(infos.Single(e => e.Name == "OrderType"));

			Assert.True(infos.Single(e => e.Name == "CustomerType").IsSelected);
		}

		/// <summary>
		/// Imports the XSD into the schema def, selects every entity it describes and applies it.
		/// </summary>
		private static void ImportAndApply(XmlSchemaDef schemaDef, string xsd)
		{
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
			foreach (EntityDefInfo info in schemaDef.EntityDefsInfo.EntityDefInfos)
				controller.CheckAllSelectedDependentEntities(info);
			controller.Apply();
		}

		private const string ItemXsd =
			"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>" +
			"<xs:simpleType name='SizeType'><xs:restriction base='xs:string'><xs:enumeration value='S'/><xs:enumeration value='L'/></xs:restriction></xs:simpleType>" +
			"<xs:element name='Item'><xs:complexType><xs:sequence>" +
			"<xs:element name='Code'><xs:simpleType><xs:restriction base='xs:string'><xs:maxLength value='5'/><xs:pattern value='[A-Z]+'/></xs:restriction></xs:simpleType></xs:element>" +
			"<xs:element name='Pin'><xs:simpleType><xs:restriction base='xs:string'><xs:length value='4'/></xs:restriction></xs:simpleType></xs:element>" +
			"<xs:element name='Qty'><xs:simpleType><xs:restriction base='xs:int'><xs:minInclusive value='1'/><xs:maxInclusive value='9'/></xs:restriction></xs:simpleType></xs:element>" +
			"<xs:element name='Size' type='SizeType'/>" +
			"<xs:element name='Sizes' type='SizeType' maxOccurs='unbounded'/>" +
			"</xs:sequence></xs:complexType></xs:element>" +
			"</xs:schema>";

		[Fact]
		public void FacetsBecomeConstraintsOnePerKindAndTheAppValidatesAndSaves()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			// Without this flag, the enumerated Size field gets no LimitToValueList constraint.
			var schemaDef = new XmlSchemaDef("ItemSchema") { CreateConstraintsForEnumerationFields = true };
			ruleApp.EndPoints.Add(schemaDef);
			ImportAndApply(schemaDef, ItemXsd);

			FieldDefCollection fields = ruleApp.Entities["Item"].Fields;
			// Each facet kind yields one constraint. For Code, maxLength gives a maximum length
			// and pattern gives a mask.
			Assert.Equal(new[] { "MaximumLengthDef", "PatternMaskDef" }, fields["Code"].Constraints.Cast<FieldConstraintDef>().Select(c => c.GetType().Name));
			// A fixed length of 4 becomes a minimum and a maximum length constraint, in that
			// order.
			Assert.Equal(new[] { "MinimumLengthDef", "MaximumLengthDef" }, fields["Pin"].Constraints.Cast<FieldConstraintDef>().Select(c => c.GetType().Name));
			// Inclusive bounds become expressions on the field itself.
			Assert.Equal(new[] { "Qty >= 1", "Qty <= 9" }, fields["Qty"].Constraints.Cast<FieldConstraintDef>().Select(c => c.GetExpression()));
			Assert.IsType<LimitToValueListDef>(Assert.Single(fields["Size"].Constraints.Cast<FieldConstraintDef>()));
			Assert.Empty(ruleApp.Validate());
			string path = OrderApp.TempPath(".ruleapp");
			// Saving shows that the imported constraints can be written out.
			ruleApp.SaveToFile(path);
			File.Delete(path);
		}

		[Fact]
		public void RepeatedEnumeratedElementGetsItsValueListOnTheFirstApply()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			var schemaDef = new XmlSchemaDef("ItemSchema");
			ruleApp.EndPoints.Add(schemaDef);
			ImportAndApply(schemaDef, ItemXsd);

			// A repeated simple element becomes a collection whose items hold the value in a field
			// named Value. The value list must be there after a single Apply.
			Assert.NotNull(ruleApp.Entities["Item"].Fields["Sizes"].Fields["Value"].ValueList);
			Assert.Empty(ruleApp.Validate());
		}

		[Fact]
		public void EnumerationInATargetNamespaceGetsAValueListNamedAfterItsType()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			var schemaDef = new XmlSchemaDef("ShopSchema");
			ruleApp.EndPoints.Add(schemaDef);
			ImportAndApply(schemaDef,
				"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' xmlns='urn:shop' targetNamespace='urn:shop' elementFormDefault='qualified'>" +
				"<xs:simpleType name='ColorType'><xs:restriction base='xs:string'><xs:enumeration value='Red'/><xs:enumeration value='Blue'/></xs:restriction></xs:simpleType>" +
				"<xs:element name='Shirt'><xs:complexType><xs:sequence><xs:element name='Color' type='ColorType'/></xs:sequence></xs:complexType></xs:element>" +
				"</xs:schema>");

			// The value list is named after the simple type, without the urn:shop namespace.
			Assert.Equal("ColorType", ruleApp.Entities["Shirt"].Fields["Color"].ValueList.SourceValueListName);
			Assert.Empty(ruleApp.Validate());
		}

		[Fact]
		public void ExtensionTypesKeepTheElementsOfEveryBaseInAChain()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			var schemaDef = new XmlSchemaDef("PartySchema");
			ruleApp.EndPoints.Add(schemaDef);
			ImportAndApply(schemaDef,
				"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>" +
				"<xs:complexType name='VipType'><xs:complexContent><xs:extension base='CustomerType'><xs:sequence><xs:element name='Level' type='xs:int'/></xs:sequence></xs:extension></xs:complexContent></xs:complexType>" +
				"<xs:complexType name='CustomerType'><xs:complexContent><xs:extension base='PartyType'><xs:attribute name='Id' type='xs:int'/></xs:extension></xs:complexContent></xs:complexType>" +
				"<xs:complexType name='PartyType'><xs:sequence><xs:element name='Name' type='xs:string'/></xs:sequence></xs:complexType>" +
				"<xs:element name='Vip' type='VipType'/>" +
				"</xs:schema>");

			// CustomerType's own attribute Id comes before the inherited Name.
			Assert.Equal(new[] { "Id", "Name" }, ruleApp.Entities["CustomerType"].Fields.Cast<FieldDef>().Select(f => f.Name));
			// Base fields come before VipType's own Level, at every level of the chain.
			Assert.Equal(new[] { "Id", "Name", "Level" }, ruleApp.Entities["VipType"].Fields.Cast<FieldDef>().Select(f => f.Name));
		}

		[Fact]
		public void RepeatedGroupReferenceBecomesACollectionNamedAfterTheGroup()
		{
			var ruleApp = new RuleApplicationDef("Imported");
			var schemaDef = new XmlSchemaDef("OrderSchema");
			ruleApp.EndPoints.Add(schemaDef);
			ImportAndApply(schemaDef,
				"<xs:schema xmlns:xs='http://www.w3.org/2001/XMLSchema' elementFormDefault='qualified'>" +
				"<xs:group name='LineGroup'><xs:sequence><xs:element name='Sku' type='xs:string'/><xs:element name='Qty' type='xs:int'/></xs:sequence></xs:group>" +
				"<xs:element name='Order'><xs:complexType><xs:group ref='LineGroup' maxOccurs='unbounded'/></xs:complexType></xs:element>" +
				"</xs:schema>");

			// An unbounded group reference becomes one collection field named after the group, not
			// one field per group element.
			FieldDef lines = Assert.Single(ruleApp.Entities["Order"].Fields.Cast<FieldDef>());
			Assert.Equal("LineGroup", lines.Name);
			Assert.True(lines.IsCollection);
		}

		[Fact]
		public void RemovingOrphansRemovesOnlyEntitiesThisSchemaMadeAndNoLongerHas()
		{
			const string box = "<xs:element name='Box'><xs:complexType><xs:sequence><xs:element name='Size' type='xs:int'/></xs:sequence></xs:complexType></xs:element>";
			var ruleApp = new RuleApplicationDef("Imported") { RemoveOrphanedSchemaEntities = true };
			var orderSchema = new XmlSchemaDef("OrderSchema");
			var alphaSchema = new XmlSchemaDef("AlphaSchema");
			ruleApp.EndPoints.Add(orderSchema);
			ruleApp.EndPoints.Add(alphaSchema);
			// The first import makes Order and Box. Memo is then added by hand, and Alpha comes
			// from another schema.
			ImportAndApply(orderSchema, OrderXsd.Replace("</xs:schema>", box + "</xs:schema>"));
			ruleApp.Entities.Add(new EntityDef("Memo"));
			ImportAndApply(alphaSchema, OrderXsd.Replace("'Order'", "'Alpha'"));
			// Re-importing without Box removes it as an orphan of this schema. Memo and Alpha were
			// not made by it, so they stay.
			ImportAndApply(orderSchema, OrderXsd);

			Assert.Equal(new[] { "Alpha", "Memo", "Order" }, ruleApp.Entities.Cast<EntityDef>().Select(e => e.Name).OrderBy(n => n));
		}

		[Fact]
		public void ImportOfAMissingFileThrowsRuleException()
		{
			var schemaDef = new XmlSchemaDef("OrderSchema");
			new RuleApplicationDef("Imported").EndPoints.Add(schemaDef);

			// TempPath returns a path that has not been written to, so Import finds no file.
			Assert.Throws<RuleException>(() => new XmlSchemaDefController(schemaDef).Import(OrderApp.TempPath(".xsd")));
		}
	}
}
