using System;
using System.IO;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Rule elements whose executable functions the engine finds by their function id: exclusive rules and
	/// versioned rules, run in optimized and sequential rule sets. Each test starts behind the licence check:
	/// it marks the Server product as validated in LicenseValidator.Instance itself.
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RuleElementExecutionTests : IDisposable
	{
		private readonly string _path = OrderApp.TempPath(".ruleapp");

		public RuleElementExecutionTests()
		{
			ServerLicence.MarkValidated();
		}

		public void Dispose()
		{
			File.Delete(_path);
		}

		/// <summary>
		/// An exclusive rule (if / else if / otherwise) over Order.Size, in a rule set of the given run mode.
		/// </summary>
		private void SaveSizeRuleApp(RuleSetRunMode mode)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Size", DataType.String));
			var ruleSet = new RuleSetDef("Classify") { RunMode = mode };
			var exclusive = new ExclusiveRuleDef("BySize");
			var large = new SimpleRuleDef("IsLarge", "Total > 100");
			large.SubRules.Add(new SetValueActionDef("Size", "\"Large\"") { Name = "SetLarge" });
			var medium = new SimpleRuleDef("IsMedium", "Total > 10");
			medium.SubRules.Add(new SetValueActionDef("Size", "\"Medium\"") { Name = "SetMedium" });
			exclusive.Conditions.Add(large);
			exclusive.Conditions.Add(medium);
			exclusive.DefaultSubRules.Add(new SetValueActionDef("Size", "\"Small\"") { Name = "SetSmall" });
			ruleSet.Rules.Add(exclusive);
			order.RuleElements.Add(ruleSet);
			ruleApp.SaveToFile(_path);
		}

		[Theory]
		[InlineData(RuleSetRunMode.Optimized)]
		[InlineData(RuleSetRunMode.Sequential)]
		public void ExclusiveRuleRunsOnlyTheFirstMatchingBranchAndFollowsChanges(RuleSetRunMode mode)
		{
			SaveSizeRuleApp(mode);

			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Price"].SetValue(1m);
				foreach (var step in new[] { Tuple.Create(500, "Large"), Tuple.Create(50, "Medium"), Tuple.Create(5, "Small") })
				{
					entity.Fields["Quantity"].SetValue(step.Item1);
					session.ApplyRules();
					Assert.Equal(step.Item2, entity.Fields["Size"].Value.ToObject());
				}
			}
		}

		[Fact]
		public void OptimizedRuleRunsItsActionsAgainWhenItsConditionTurnsTrueAgain()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Size", DataType.String));
			var ruleSet = new RuleSetDef("Classify") { RunMode = RuleSetRunMode.Optimized };
			var large = new SimpleRuleDef("IsLarge", "Total > 100");
			large.SubRules.Add(new SetValueActionDef("Size", "\"Large\"") { Name = "SetLarge" });
			var small = new SimpleRuleDef("IsSmall", "Total <= 100");
			small.SubRules.Add(new SetValueActionDef("Size", "\"Small\"") { Name = "SetSmall" });
			ruleSet.Rules.Add(large);
			ruleSet.Rules.Add(small);
			order.RuleElements.Add(ruleSet);
			ruleApp.SaveToFile(_path);

			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Price"].SetValue(1m);
				foreach (var step in new[] { Tuple.Create(150, "Large"), Tuple.Create(50, "Small"), Tuple.Create(150, "Large") })
				{
					entity.Fields["Quantity"].SetValue(step.Item1);
					session.ApplyRules();
					Assert.Equal(step.Item2, entity.Fields["Size"].Value.ToObject());
				}
			}
		}

		[Theory]
		[InlineData(RuleSetRunMode.Optimized)]
		[InlineData(RuleSetRunMode.Sequential)]
		public void VersionedRuleRunsTheVersionInEffectOnTheOrderDate(RuleSetRunMode mode)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.UseRuleVersions = true;
			ruleApp.VersionEffectiveDateFieldName = "OrderDate";
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("OrderDate", DataType.Date));
			order.Fields.Add(new FieldDef("Rate", DataType.Integer));
			var ruleSet = new RuleSetDef("Rates") { RunMode = mode };
			var rate = new LanguageRuleDef("PickRate") { RuleElement = new SetValueActionDef("Rate", "1") { Name = "SetRate1" } };
			rate.Versions.Add(new RuleElementVersion
			{
				Name = "Rate2020",
				EffectiveDate = new DateTime(2020, 1, 1),
				RuleElement = new LanguageRuleDef("PickRate") { RuleElement = new SetValueActionDef("Rate", "2") { Name = "SetRate2" } }
			});
			ruleSet.Rules.Add(rate);
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(new DefReference(ruleApp)))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["OrderDate"].SetValue(new DateTime(2019, 6, 1));
				session.ApplyRules();
				Assert.Equal(1, Convert.ToInt32(entity.Fields["Rate"].Value.ToObject()));

				entity.Fields["OrderDate"].SetValue(new DateTime(2021, 6, 1));
				session.ApplyRules();
				Assert.Equal(2, Convert.ToInt32(entity.Fields["Rate"].Value.ToObject()));
			}
		}

		[Fact]
		public void AddCollectionMemberUnderARuleAddsTheMemberOnceInADefaultRuleSet()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			var ruleSet = new RuleSetDef("Adds");
			order.RuleElements.Add(ruleSet);
			var rule = new SimpleRuleDef("HasQuantity", "Quantity > 0");
			var add = new AddCollectionMemberActionDef("Lines") { Name = "AddLine" };
			add.MemberValues.Add(new NameExpressionPairDef("Amount", "Quantity * 2"));
			rule.SubRules.Add(add);
			ruleSet.Rules.Add(rule);

			using (var session = new RuleSession(ruleApp))
			{
				session.Settings.ExecutionTimeout = TimeSpan.FromSeconds(5);
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Quantity"].SetValue(3);
				session.ApplyRules();

				Assert.Equal(new[] { 6m }, entity.Collections["Lines"].Select(m => Convert.ToDecimal(m.Fields["Amount"].Value.ToObject())));
			}
		}

		[Theory]
		[InlineData(SourceDocumentDataType.JSON, "{\"Name\":\"Bread\",\"Tags\":[{\"Tag\":\"fresh\"},{\"Tag\":\"baked\"}]}")]
		[InlineData(SourceDocumentDataType.XML, "<Item><Name>Bread</Name><Tags><TagE><Tag>fresh</Tag></TagE><TagE><Tag>baked</Tag></TagE></Tags></Item>")]
		public void MapDataOfADocumentWithAListMapsItOnceInADefaultRuleSet(SourceDocumentDataType dataType, string raw)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var tag = new EntityDef("TagE");
			tag.Fields.Add(new FieldDef("Tag", DataType.String));
			var item = new EntityDef("Item");
			item.Fields.Add(new FieldDef("Name", DataType.String));
			item.Fields.Add(new FieldDef("Tags", DataType.Entity, "TagE") { IsCollection = true });
			ruleApp.Entities.Add(tag);
			ruleApp.Entities.Add(item);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Raw", DataType.String));
			order.Fields.Add(new FieldDef("Item", DataType.Entity, "Item"));
			var ruleSet = new RuleSetDef("Map");
			ruleSet.Rules.Add(new MapDataActionDef("MapItem") { SourceDocumentDataType = dataType, SourceFieldName = "Raw", TargetFieldName = "Item" });
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				session.Settings.ExecutionTimeout = TimeSpan.FromSeconds(5);
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Raw"].SetValue(raw);
				session.ApplyRules();

				Entity mapped = entity.Fields["Item"].Value.ToEntity();
				Assert.Equal("Bread", mapped.Fields["Name"].Value.ToString());
				Assert.Equal(new[] { "fresh", "baked" }, mapped.Collections["Tags"].Select(m => m.Fields["Tag"].Value.ToString()));
			}
		}

		[Fact]
		public void CopyCollectionInItsDefaultByReferenceModeCopiesTheFilteredSortedMembers()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			var ruleSet = new RuleSetDef("Adds");
			order.RuleElements.Add(ruleSet);
			order.Fields.Add(new FieldDef("Backup", DataType.Entity, "Line") { IsCollection = true });
			var copy = new CopyCollectionActionDef("CopyLines", "Lines", "Backup");
			copy.CopyFromCollectionMemberFilter.FormulaText = "Amount > 10";
			copy.SortFields.Add(new NameSortOrderDef("Amount", SortOrder.Descending));
			var rule = new SimpleRuleDef("Always", "true");
			rule.SubRules.Add(copy);
			ruleSet.Rules.Add(rule);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				var lines = (EntityCollection)entity.Collections["Lines"];
				foreach (decimal amount in new[] { 5m, 30m, 20m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					lines.Add(member);
				}
				session.ApplyRules();

				Assert.Equal(new[] { 30m, 20m }, entity.Collections["Backup"].Select(m => Convert.ToDecimal(m.Fields["Amount"].Value.ToObject())));
			}
		}

		/// <summary>
		/// Hands the def to the session as it is: Mono's XmlSerializer cannot write a LanguageRuleDef,
		/// which the file and in-memory references both do (to save it or to hash its content).
		/// </summary>
		private sealed class DefReference : RuleApplicationReference
		{
			private readonly RuleApplicationDef _def;
			private readonly string _id = Guid.NewGuid().ToString("N");
			public DefReference(RuleApplicationDef def) { _def = def; }
			public override RuleApplicationDef GetRuleApplicationDef() { return _def; }
			public override string Id { get { return _id; } }
			public override bool Equals(RuleApplicationReference other) { return other != null && other.Id == _id; }
			public override int GetHashCode() { return _id.GetHashCode(); }
			protected override bool SourceHasChanges() { return false; }
			protected override bool CanCheckSourceHasChanged { get { return true; } }
		}
	}
}
