/*
 * The tests run rule elements through a RuleSession and check field values, notifications and
 * validations after ApplyRules. Other tests rename a field, library, category, rule set or table
 * value and check that every formula or reference to it is rewritten, and that the renamed app
 * still runs. xUnit builds a new instance for each test. The constructor therefore marks the
 * licence validated before every test, and Dispose deletes the per-instance _path file, which the
 * file-based tests write through SaveToFile and reopen with FileSystemRuleApplicationReference.
 * DefReference hands a def to the session unchanged.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.RuleFlow;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.Vocabulary.DefTemplates;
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
		/// <summary>
		/// Each instance gets its own path. Tests that never save still reach Dispose, where
		/// File.Delete does nothing if the file does not exist.
		/// </summary>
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
			// The branches are checked in the order added: a total of 500 passes both conditions,
			// but only the first, IsLarge, acts.
			exclusive.Conditions.Add(large);
			exclusive.Conditions.Add(medium);
			// Runs only when neither condition holds.
			exclusive.DefaultSubRules.Add(new SetValueActionDef("Size", "\"Small\"") { Name = "SetSmall" });
			ruleSet.Rules.Add(exclusive);
			order.RuleElements.Add(ruleSet);
			// The tests that call this load the app back from _path, so they exercise the saved
			// form.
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
				// With price 1 the total equals the quantity: 500 gives Large, 50 passes only
				// Total > 10 and gives Medium, and 5 falls through to Small.
				entity.Fields["Price"].SetValue(1m);
				// The same entity is reused, so each ApplyRules must follow the new quantity and
				// replace the earlier Size.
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
				// The third step repeats the first: the Large action has to fire again after Small
				// has run in between.
				foreach (var step in new[] { Tuple.Create(150, "Large"), Tuple.Create(50, "Small"), Tuple.Create(150, "Large") })
				{
					entity.Fields["Quantity"].SetValue(step.Item1);
					session.ApplyRules();
					Assert.Equal(step.Item2, entity.Fields["Size"].Value.ToObject());
				}
			}
		}

		[Fact]
		public void OptimizedRuleDoesNotRunItsActionOnceItsConditionTurnsFalse()
		{
			// The rule set built by CreateWithDiscountRule is switched to optimized mode before
			// the session opens.
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			((RuleSetDef)ruleApp.Entities["Order"].RuleElements["CheckOrder"]).RunMode = RuleSetRunMode.Optimized;

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Quantity"].SetValue(2);
				// With quantity 2, price 60 yields the expected discount of 6. After price 10 the
				// discount stays 6, so the value set while the rule held is not recalculated or
				// reset.
				foreach (decimal price in new[] { 60m, 10m })
				{
					entity.Fields["Price"].SetValue(price);
					session.ApplyRules();
					Assert.Equal(6m, Convert.ToDecimal(entity.Fields["Discount"].Value.ToObject()));
				}
			}
		}

		[Theory]
		[InlineData(RuleSetRunMode.Optimized)]
		[InlineData(RuleSetRunMode.Sequential)]
		public void VersionedRuleRunsTheVersionInEffectOnTheOrderDate(RuleSetRunMode mode)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// Rule versions are chosen by the date in each entity's OrderDate field.
			ruleApp.UseRuleVersions = true;
			ruleApp.VersionEffectiveDateFieldName = "OrderDate";
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("OrderDate", DataType.Date));
			order.Fields.Add(new FieldDef("Rate", DataType.Integer));
			var ruleSet = new RuleSetDef("Rates") { RunMode = mode };
			// The base element sets 1; the version effective from 2020-01-01 sets 2.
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
				// An order date of 2019-06-01 is before the version's date, so the base element
				// runs and Rate is 1.
				entity.Fields["OrderDate"].SetValue(new DateTime(2019, 6, 1));
				session.ApplyRules();
				Assert.Equal(1, Convert.ToInt32(entity.Fields["Rate"].Value.ToObject()));

				// An order date of 2021-06-01 falls after the version's date, so the version runs
				// and Rate becomes 2.
				entity.Fields["OrderDate"].SetValue(new DateTime(2021, 6, 1));
				session.ApplyRules();
				Assert.Equal(2, Convert.ToInt32(entity.Fields["Rate"].Value.ToObject()));
			}
		}

		[Fact]
		public void FieldVersionFromAddVersionIsPickedByTheOrderDateAndAddOverrideAdds()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.UseRuleVersions = true;
			ruleApp.VersionEffectiveDateFieldName = "OrderDate";
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("OrderDate", DataType.Date));
			// The field's own formula is "1". The added version's formula is "2", and the
			// assertions expect it for a 2021 order date but not for 2019.
			FieldDef rate = order.Fields.Add(new FieldDef("Rate", "1", DataType.Integer));
			rate.AddVersion("Rate2020", new DateTime(2000, 1, 1), new DateTime(2020, 1, 1), null, null, "2");
			// AddOverride returns the override it appended, which becomes the first entry of the
			// field's Overrides.
			Assert.Same(rate.AddOverride("Quantity > 10", "3"), rate.Calc.Overrides[0]);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				foreach (var step in new[] { Tuple.Create(2019, 1), Tuple.Create(2021, 2) })
				{
					entity.Fields["OrderDate"].SetValue(new DateTime(step.Item1, 6, 1));
					session.ApplyRules();
					Assert.Equal(step.Item2, Convert.ToInt32(entity.Fields["Rate"].Value.ToObject()));
				}
			}
		}

		[Fact]
		public void RenamedIndependentRuleSetIsStillExecutedByItsExecuteAction()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var score = new RuleSetDef("Score");
			score.Rules.Add(new FireNotificationActionDef("Scored") { NotificationMessageText = "scored" });
			ruleApp.RuleSets.Add(score);
			var run = new RuleSetDef("Run");
			run.Rules.Add(new ExecuteActionDef("RunScore", "Score"));
			ruleApp.Entities["Order"].RuleElements.Add(run);

			// Renaming the target rule set must rewrite the ExecuteActionDef's TargetName, or the
			// action would point at a name that no longer exists.
			score.Name = "Score2";

			Assert.Equal("Score2", ((ExecuteActionDef)run.Rules[0]).TargetName);
			using (var session = new RuleSession(ruleApp))
			{
				session.CreateEntity("Order");
				session.ApplyRules();
				// Single throws unless exactly one notification was raised, so the Score rule set
				// ran exactly once.
				Assert.Equal("scored", session.GetNotifications().Single().Message);
			}
		}

		[Fact]
		public void RenamedUdfLibraryIsRenamedInEveryCallOfAFormula()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var udf = new UdfDef("Twice") { ReturnTypeInfo = new UdfTypeInfo { DataType = DataType.Number } };
			udf.FunctionBody.FormulaText = "return x * 2;";
			udf.FunctionArguments.Add(new UdfArgumentDef("x") { ArgumentTypeInfo = new UdfTypeInfo { DataType = DataType.Number } });
			var library = new UdfLibraryDef("Lib");
			library.UserDefinedFunctions.Add(udf);
			ruleApp.UdfLibraries.Add(library);
			FieldDef both = ruleApp.Entities["Order"].Fields.Add(new FieldDef("Both", "Lib.Twice(Price) + Lib.Twice(Quantity)", DataType.Number));

			// Renaming the library rewrites both calls in the formula, not only the first.
			library.Name = "Lib2";

			Assert.Equal("Lib2.Twice(Price) + Lib2.Twice(Quantity)", both.Calc.FormulaText);
			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(1m);
				order.Fields["Quantity"].SetValue(2);
				session.ApplyRules();
				// Price 1 and quantity 2 give 1 * 2 + 2 * 2 = 6.
				Assert.Equal(6m, Convert.ToDecimal(order.Fields["Both"].Value.ToObject()));
			}
		}

		[Fact]
		public void MethodTemplateInAReferencedContextWrapsItsReturnTargetLikeItsParameters()
		{
			// A return target is written relative to the context; a call whose result is not kept has none.
			var actions = new[] { "Doubled", "" }.Select(target =>
			{
				// Each template differs only in its return target; the parameter is bound to
				// placeholder v.
				var template = new ExecuteMethodTemplateDef { AliasName = "Lib", MethodName = "Twice", MethodReturnAssignTo = new ReturnValueDef(target) };
				template.ParameterValues.Add(new ExecuteMethodActionParamDef("$v$", "x", typeof(decimal).FullName, "mscorlib"));
				var value = new TemplateValueDef();
				// The context placeholder names the referenced entity that the expressions get
				// wrapped in.
				value.PlaceholderValues["context"] = "Line";
				value.PlaceholderValues["v"] = "Line.Price";
				return (ExecuteMethodActionDef)template.BuildActionDef(value);
			}).ToList();

			Assert.Equal(new[] { "_inward(Line,_outward(Line.Price))", "_inward(Line,Doubled)", "" },
				new[] { actions[0].ParameterValues[0].ArgExpression, actions[0].MethodReturnAssignTo, actions[1].MethodReturnAssignTo });
		}

		[Fact]
		public void AssignmentTemplateInAReferencedContextSetsTheFieldOfThatEntity()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var customer = new EntityDef("Customer");
			customer.Fields.Add(new FieldDef("Greeting", DataType.String));
			ruleApp.Entities.Add(customer);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Note", DataType.String));
			order.Fields.Add(new FieldDef("Customer", DataType.Entity, "Customer"));
			// The target and value prototypes are written relative to Customer, the entity that
			// owns the template's vocabulary.
			var template = new AssignmentTemplateDef { Name = "Greet", MenuGroup = "Customer", BusinessLanguagePrototype = "greet with $v$", TargetExpressionPrototype = "Greeting", ValueExpressionPrototype = "$v$" };
			var v = new TemplatePlaceholderDef("v");
			v.Accepts.Add(new DataTypeValueDef(DataType.String));
			template.Placeholders.Add(v);
			customer.Vocabulary = new VocabularyDef();
			customer.Vocabulary.Templates.Add(template);
			// The template is used from Order on its Customer: the action becomes _inward(Customer,Greeting) = ...
			var value = new TemplateValueDef { Name = "GreetCustomer", SourceTemplateGuid = template.Guid, CompiledType = typeof(SetValueActionDef) };
			// v is an Order field while the context is Customer, so Order.Note is copied into
			// Customer.Greeting.
			value.PlaceholderValues["v"] = "Note";
			value.PlaceholderValues["context"] = "Customer";
			var ruleSet = new RuleSetDef("Greet");
			ruleSet.Rules.Add(value);
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				orderEntity.Fields["Note"].SetValue("hello");
				// A Customer entity must be set on the field before ApplyRules so the action has
				// an entity to write to.
				orderEntity.Fields["Customer"].SetValue(session.CreateEntity("Customer"));
				session.ApplyRules();
				Assert.Equal("hello", orderEntity.Fields["Customer"].Fields["Greeting"].Value.ToString());
			}
		}

		[Fact]
		public void RenamedCategoryIsRenamedInTheRuleSetsAssignedToIt()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var pricing = new CategoryDef("Pricing");
			ruleApp.Categories.Add(pricing);
			RuleRepositoryDefBase checkOrder = ruleApp.Entities["Order"].RuleElements["CheckOrder"];
			checkOrder.AssignedCategories.Add("Pricing");

			// The rename must reach the rule set's AssignedCategories, which hold category names
			// as strings.
			pricing.Name = "Prices";

			Assert.Equal(new[] { "Prices" }, checkOrder.AssignedCategories.Cast<string>());
			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				// 30 * 5 = 150 still gives the 7.5 discount, so the rule set runs after the
				// rename.
				session.ApplyRules();
				Assert.Equal(7.5m, Convert.ToDecimal(order.Fields["Discount"].Value.ToObject()));
			}
		}

		[Fact]
		public void FieldRenameFollowsTheCollectionMemberInAnAggregate()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Amount", DataType.Number));
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			FieldDef lineSum = order.Fields.Add(new FieldDef("LineSum", "Sum(Lines, Amount)", DataType.Number));

			// Order also has an Amount, but inside Sum the name refers to the Line member, so this
			// rename must leave the formula alone.
			order.Fields["Amount"].Name = "OrderAmount";
			// Only this rename rewrites the formula, turning it into Sum(Lines, LineAmount).
			line.Fields["Amount"].Name = "LineAmount";

			Assert.Equal("Sum(Lines, LineAmount)", lineSum.Calc.FormulaText);
			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				orderEntity.Fields["OrderAmount"].SetValue(5m);
				var lines = (EntityCollection)orderEntity.Collections["Lines"];
				foreach (decimal amount in new[] { 1m, 2m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["LineAmount"].SetValue(amount);
					lines.Add(member);
				}
				session.ApplyRules();
				// Only the members count: 1 + 2 = 3. OrderAmount's 5 is not part of the sum.
				Assert.Equal(3m, Convert.ToDecimal(orderEntity.Fields["LineSum"].Value.ToObject()));
			}
		}

		[Fact]
		public void FieldRenameLeavesTheIndexOfGetMemberByIndexInTheOuterContext()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var line = new EntityDef("Line");
			line.Fields.Add(new FieldDef("Idx", DataType.Integer));
			line.Fields.Add(new FieldDef("Amount", DataType.Number));
			ruleApp.Entities.Add(line);
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Idx", DataType.Integer));
			order.Fields.Add(new FieldDef("Lines", DataType.Entity, "Line") { IsCollection = true });
			FieldDef picked = order.Fields.Add(new FieldDef("Picked", "GetMemberByIndex(Lines, Idx).Amount", DataType.Number));
			var remove = new RemoveCollectionMemberTemplateDef { Name = "RemovePicked", MenuGroup = "Lines", BusinessLanguagePrototype = "remove picked", TargetCollectionPrototype = "Lines", TargetCollectionMemberIndexPrototype = "Idx" };
			order.Vocabulary = new VocabularyDef();
			order.Vocabulary.Templates.Add(remove);

			// The index argument of GetMemberByIndex is read in the Order context, so renaming
			// Line's Idx leaves it alone.
			line.Fields["Idx"].Name = "LineIdx";
			// Renaming Order's Idx rewrites the index in the formula and in the remove template's
			// index prototype.
			order.Fields["Idx"].Name = "Pick";

			Assert.Equal("GetMemberByIndex(Lines, Pick).Amount", picked.Calc.FormulaText);
			Assert.Equal("Pick", remove.TargetCollectionMemberIndexPrototype);
			using (var session = new RuleSession(ruleApp))
			{
				Entity orderEntity = session.CreateEntity("Order");
				// The assertion expects index 2 to pick the second member, with amount 20, so the
				// index counts from one.
				orderEntity.Fields["Pick"].SetValue(2);
				var lines = (EntityCollection)orderEntity.Collections["Lines"];
				foreach (decimal amount in new[] { 10m, 20m })
				{
					Entity member = session.CreateEntity("Line");
					member.Fields["Amount"].SetValue(amount);
					lines.Add(member);
				}
				session.ApplyRules();
				Assert.Equal(20m, Convert.ToDecimal(orderEntity.Fields["Picked"].Value.ToObject()));
			}
		}

		[Fact]
		public void FieldRenameReachesTheRulesOfARuleSetWithAParameter()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Amount", DataType.Number));
			var ruleSet = new RuleSetDef("SetAmount");
			ruleSet.Parameters.Add(new RuleSetParameterDef("o") { DataType = DataType.Entity, DataTypeEntityName = "Order" });
			ruleSet.Rules.Add(new SetValueActionDef("o.Amount", "1") { Name = "SetOne" });
			ruleApp.RuleSets.Add(ruleSet);

			// The rename has to reach o.Amount, which refers to the field through the rule set's
			// parameter rather than through an entity context.
			order.Fields["Amount"].Name = "OrderAmount";

			Assert.Equal("o.OrderAmount", ((SetValueActionDef)ruleSet.Rules[0]).Element.FormulaText);
			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				session.ExecuteIndependentRuleSet("SetAmount", entity);
				Assert.Equal(1m, Convert.ToDecimal(entity.Fields["OrderAmount"].Value.ToObject()));
			}
		}

		[Fact]
		public void EditedValueOfATableWithADateColumnIsRenamedInTheValueListsOfItsFormulas()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var table = new TableDef("Colours", TableSourceType.Inline);
			ruleApp.DataElements.Add(table);
			DataTable rows = table.TableSettings.InlineDataTable;
			rows.Columns.Add("Name", typeof(string));
			rows.Columns.Add("Since", typeof(DateTime));
			// The first row's date carries a time of day.
			rows.Rows.Add("Red", new DateTime(2020, 5, 1, 13, 45, 0));
			rows.Rows.Add("Blue", new DateTime(2020, 5, 1));
			ruleApp.DataElements.Add(new SqlValueListDef("ColourList") { SourceDataElementName = "Colours", ValueColumnName = "Name" });
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Colour", DataType.String) { ValueList = new ValueListReferenceDef("ColourList") });
			FieldDef isRed = order.Fields.Add(new FieldDef("IsRed", "IsInValueList(ToValueList(\"Red\", \"Blue\"), Colour)", DataType.Boolean));

			DataSet edited = table.TableSettings.InlineDataSet.Copy();
			// Accepting the copy's changes first leaves only the Name edit pending when the set is
			// assigned back.
			edited.AcceptChanges();
			edited.Tables[0].Rows[0]["Name"] = "Crimson";
			// Assigning the edited set renames the literal "Red" to "Crimson" in formulas that use
			// the list. The assertion after it also expects the set to end with no pending
			// changes.
			table.TableSettings.InlineDataSet = edited;

			Assert.Equal("IsInValueList(ToValueList(\"Crimson\", \"Blue\"), Colour)", isRed.Calc.FormulaText);
			Assert.False(edited.HasChanges());
		}

		[Fact]
		public void InlineDataTableAssignedOverSeveralTablesIsTheOneReadBack()
		{
			var table = new TableDef("Colours", TableSourceType.Inline);
			var tables = new DataSet();
			tables.Tables.Add("Old");
			tables.Tables.Add("Other");
			// The set starts with two tables, Old first.
			table.TableSettings.InlineDataSet = tables;
			var colours = new DataTable("Colours");

			// Assigning the table replaces the first table of the set and keeps the rest, so the
			// names become Colours and Other.
			table.TableSettings.InlineDataTable = colours;

			Assert.Same(colours, table.TableSettings.InlineDataTable);
			Assert.Equal(new[] { "Colours", "Other" }, table.TableSettings.InlineDataSet.Tables.Cast<DataTable>().Select(t => t.TableName));
		}

		[Fact]
		public void RemovedExpressionTemplateCalledWithPositionalArgumentsIsExpandedInPlace()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var dbl = new ExpressionTemplateDef { Name = "Dbl", ExpressionPrototype = "$a$ * 2" };
			dbl.Placeholders.Add(new TemplatePlaceholderDef("a"));
			ruleApp.Vocabulary = new VocabularyDef();
			ruleApp.Vocabulary.Templates.Add(dbl);
			FieldDef doubled = ruleApp.Entities["Order"].Fields.Add(new FieldDef("Doubled", "Dbl(Price)", DataType.Number));

			// Removing the template must expand each call in place, so Dbl(Price) becomes Price *
			// 2; Trim allows for whitespace around the expansion.
			ruleApp.Vocabulary.Templates.Remove(dbl);

			Assert.Equal("Price * 2", doubled.Calc.FormulaText.Trim());
			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(3m);
				session.ApplyRules();
				// Price 3 gives 3 * 2 = 6 from the expanded formula.
				Assert.Equal(6m, Convert.ToDecimal(order.Fields["Doubled"].Value.ToObject()));
			}
		}

		[Fact]
		public void RuleSetsAreDeactivatedByCategoryNameInAnyCase()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			ruleApp.Categories.Add(new CategoryDef("Pricing"));
			ruleApp.Entities["Order"].RuleElements["CheckOrder"].AssignedCategories.Add("Pricing");

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				// The lowercase name must still match the category added as "Pricing"; the test
				// expects no notifications once the rule set is deactivated.
				session.DeactivateRuleSetsByCategory("pricing");
				session.ApplyRules();
				Assert.Empty(session.GetNotifications());
			}
		}

		/// <summary>
		/// Hands the def to the session as it is: Mono's XmlSerializer cannot write a LanguageRuleDef,
		/// which the file and in-memory references both do (to save it or to hash its content).
		/// </summary>
		private sealed class DefReference : RuleApplicationReference
		{
			private readonly RuleApplicationDef _def;
			/// <summary>
			/// A new id per instance: two references are equal only when they share the same id,
			/// which is in effect the same instance.
			/// </summary>
			private readonly string _id = Guid.NewGuid().ToString("N");
			public DefReference(RuleApplicationDef def) { _def = def; }
			public override RuleApplicationDef GetRuleApplicationDef() { return _def; }
			public override string Id { get { return _id; } }
			public override bool Equals(RuleApplicationReference other) { return other != null && other.Id == _id; }
			public override int GetHashCode() { return _id.GetHashCode(); }
			/// <summary>
			/// Reports the source as never changed, so the session keeps using the def it already
			/// has.
			/// </summary>
			protected override bool SourceHasChanges() { return false; }
			protected override bool CanCheckSourceHasChanged { get { return true; } }
		}

		[Fact]
		public void OneArgumentGetAttributeFallsBackToTheRuleApplicationsAttribute()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// Region is set only at application level. Currency is set at both levels, and Order's
			// USD has to win.
			ruleApp.Attributes.Default["Region"] = "EU";
			ruleApp.Attributes.Default["Currency"] = "EUR";
			EntityDef order = ruleApp.Entities["Order"];
			order.Attributes.Default["Currency"] = "USD";
			order.Fields.Add(new FieldDef("Region", "GetAttribute(\"Region\")", DataType.String));
			order.Fields.Add(new FieldDef("Currency", "GetAttribute(\"Currency\")", DataType.String));
			order.Fields.Add(new FieldDef("RuleSetRegion", DataType.String));
			var ruleSet = new RuleSetDef("SetRegion");
			ruleSet.Parameters.Add(new RuleSetParameterDef("Order") { DataType = DataType.Entity, DataTypeEntityName = "Order" });
			ruleSet.Rules.Add(new SetValueActionDef("Order.RuleSetRegion", "GetAttribute(\"Region\")") { Name = "SetRuleSetRegion" });
			ruleApp.RuleSets.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				session.ExecuteIndependentRuleSet("SetRegion", entity);
				// Region falls back to the application's EU, Currency takes Order's USD, and the
				// rule set's call likewise finds EU.
				Assert.Equal(new object[] { "EU", "USD", "EU" }, new[] { "Region", "Currency", "RuleSetRegion" }.Select(f => entity.Fields[f].Value.ToObject()));
			}
		}

		[Fact]
		public void ClassificationsOfEntityAndFieldAreFoundByTheirNameAsAuthored()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Classifications.Add(new ClassificationDef { DisplayName = "Big Order", Expression = "Total > 100" });
			order.Fields["Total"].Classifications.Add(new ClassificationDef { DisplayName = "High", Expression = "Total > 100" });

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				// The entity's classification was authored as "Big Order", but the test expects
				// both the lookup key and DisplayName to be "BigOrder". "High", which has no
				// space, stays as written.
				Assert.Equal("BigOrder", entity.Classifications["BigOrder"].DisplayName);
				Assert.Equal("High", entity.Fields["Total"].Classifications["High"].DisplayName);
			}
		}

		[Fact]
		public void PromotedRuleFlowConnectsStartToItsFirstShape()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var flow = new RuleSetDef("Flow") { FireMode = RuleSetFireMode.Explicit, RunMode = RuleSetRunMode.SequentialRunOnce };
			flow.Rules.Add(new ExecuteActionDef("RunCheckOrder", "CheckOrder"));
			ruleApp.Entities["Order"].RuleElements.Add(flow);

			// Promoting the explicit, run-once rule set produces a rule flow whose designer layout
			// is checked below.
			RuleFlowDesignerLayout layout = RuleFlowDef.Promote(flow, false).DesignerLayout;

			var shapes = layout.ItemLayouts.Cast<RuleFlowDesignerItemLayout>().ToList();
			// Single throws unless the layout has exactly one Start shape and one RuleSet shape.
			Guid start = shapes.Single(s => s.ShapeType == RuleFlowShapeType.Start).ID;
			Guid first = shapes.Single(s => s.ShapeType == RuleFlowShapeType.RuleSet).ID;
			Assert.Contains(layout.ConnectionLayouts, c => c.SourceID == start && c.SinkID == first);
		}

		[Fact]
		public void EntityValidationsHoldItsFieldValidationsAndWithdrawnOnesAreInactive()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Code", DataType.String));
			var ruleSet = new RuleSetDef("Check");
			var large = new SimpleRuleDef("IsLarge", "Total > 100");
			large.SubRules.Add(new SetFieldInvalidActionDef("Price", "\"Too dear\"") { Name = "BadPrice" });
			large.SubRules.Add(new SetFieldInvalidActionDef("Code", "\"Needs a code\"") { Name = "BadCode" });
			ruleSet.Rules.Add(large);
			order.RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				// 50 * 3 = 150 passes Total > 100, so both fields are marked invalid.
				entity.Fields["Price"].SetValue(50m);
				entity.Fields["Quantity"].SetValue(3);
				session.ApplyRules();
				// Targets take the form entity:number/field; they are sorted so the check does not
				// depend on the order the actions ran.
				Assert.Equal(new[] { "Order:1/Code", "Order:1/Price" }, entity.GetValidations().Select(v => v.Target).OrderBy(t => t));

				// A total of 50 fails the condition. Both validations are withdrawn: they are gone
				// from the default list but still present as inactive when GetValidations is
				// passed false.
				entity.Fields["Quantity"].SetValue(1);
				session.ApplyRules();
				Assert.Empty(entity.GetValidations());
				Assert.Equal(2, entity.GetValidations(false).Count(v => !v.IsActive));
			}
		}

		[Fact]
		public void ContextRuleSetOfAnEntityFieldIsFoundByNameInAnyCase()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var customer = new EntityDef("Customer");
			customer.Fields.Add(new FieldDef("Name", DataType.String));
			ruleApp.Entities.Add(customer);
			var field = new FieldDef("Customer", DataType.Entity, "Customer");
			// The rule set belongs to the entity-typed field itself, not to the Customer entity.
			field.RuleElements.Add(new RuleSetDef("Shout") { FireMode = RuleSetFireMode.Explicit, RunMode = RuleSetRunMode.SequentialRunOnce });
			ruleApp.Entities["Order"].Fields.Add(field);

			using (var session = new RuleSession(ruleApp))
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Customer"].SetValue(session.CreateEntity("Customer"));
				foreach (var name in new[] { "Shout", "SHOUT", "shout" })
					Assert.Equal("Shout", order.Fields["Customer"].RuleSets[name].Name);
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
				// Caps how long ApplyRules may run in this session.
				session.Settings.ExecutionTimeout = TimeSpan.FromSeconds(5);
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Quantity"].SetValue(3);
				session.ApplyRules();

				// Quantity 3 gives Amount 3 * 2 = 6 on exactly one added member.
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
				// Caps how long ApplyRules may run in this session.
				session.Settings.ExecutionTimeout = TimeSpan.FromSeconds(5);
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Raw"].SetValue(raw);
				session.ApplyRules();

				Entity mapped = entity.Fields["Item"].Value.ToEntity();
				Assert.Equal("Bread", mapped.Fields["Name"].Value.ToString());
				// List members must come back in document order.
				Assert.Equal(new[] { "fresh", "baked" }, mapped.Collections["Tags"].Select(m => m.Fields["Tag"].Value.ToString()));
			}
		}

		[Fact]
		public void RenamedSourceFieldIsRenamedInTheVersionOfAMapDataAction()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Raw", DataType.String));
			order.Fields.Add(new FieldDef("Item", DataType.String));
			var map = new MapDataActionDef("MapItem") { SourceFieldName = "Raw", TargetFieldName = "Item" };
			map.Versions.Add(new RuleElementVersion
			{
				Name = "Map2020",
				EffectiveDate = new DateTime(2020, 1, 1),
				RuleElement = new MapDataActionDef("MapItem") { SourceFieldName = "Raw", TargetFieldName = "Item" }
			});
			order.RuleElements.Add(new RuleSetDef("Map") { Rules = { map } });

			// The rename must reach both the action and the copy held in its version.
			order.Fields["Raw"].Name = "Doc";

			Assert.Equal(new[] { "Doc", "Doc" }, new[] { map, (MapDataActionDef)map.Versions[0].RuleElement }.Select(m => m.SourceFieldName));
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
			// The filter keeps 30 and 20 and drops 5, and the descending sort puts 30 first.
			copy.CopyFromCollectionMemberFilter.FormulaText = "Amount > 10";
			copy.SortFields.Add(new NameSortOrderDef("Amount", SortOrder.Descending));
			// A condition that is always true, so the copy runs on every ApplyRules.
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

		[Fact]
		public void ActiveReasonsOfAValidationLeaveOutItsWithdrawnReasons()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var ruleSet = new RuleSetDef("Check");
			var dear = new SimpleRuleDef("IsDear", "Total > 100");
			dear.SubRules.Add(new SetFieldInvalidActionDef("Price", "\"Too dear\"") { Name = "TooDear" });
			var many = new SimpleRuleDef("IsMany", "Quantity > 5");
			many.SubRules.Add(new SetFieldInvalidActionDef("Price", "\"Too many\"") { Name = "TooMany" });
			ruleSet.Rules.Add(dear);
			ruleSet.Rules.Add(many);
			ruleApp.Entities["Order"].RuleElements.Add(ruleSet);

			using (var session = new RuleSession(ruleApp))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Price"].SetValue(20m);
				entity.Fields["Quantity"].SetValue(6);
				// Price 20 and quantity 6 give a total of 120, so both reasons apply to Price.
				session.ApplyRules();
				entity.Fields["Price"].SetValue(10m);
				// At price 10 the total is 60 and TooDear is withdrawn, while quantity 6 keeps
				// TooMany active.
				session.ApplyRules();
				Assert.Equal(new[] { "Too many" }, entity.GetValidations(false).Single().ActiveReasons.Select(r => r.Message));
				entity.Fields["Quantity"].SetValue(1);
				// A total of 10 with quantity 1 withdraws both reasons; the validation itself is
				// still listed when GetValidations is passed false, but with no active reasons.
				session.ApplyRules();
				Assert.Empty(session.GetValidations(false).Single().ActiveReasons);
			}
		}

		[Fact]
		public void DecisionTableCellsWithoutTokensKeepTheirNoneTypeAndRuleElementThroughTheFile()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Size", DataType.String));
			var table = new DecisionTableDef { Name = "Sizes" };
			table.Conditions.Add(new ConditionDimensionDef { Name = "Quantity", TargetExpression = "Quantity" });
			// The action column has no field name: each cell carries its own language rule in
			// RuleElement instead of tokens.
			table.Actions.Add(new ActionDimensionDef { UseLanguageRules = true, ActionValues = new ActionValueDefCollection() });
			// A condition value of type None, which the test relies on to match any quantity.
			var anyQuantity = new ConditionValueDef { ConditionType = ConditionTypes.None };
			var setAny = new ActionValueDef { RuleElement = new SetValueActionDef("Size", "\"Any\"") { Name = "SetAny" } };
			table.Conditions[0].ConditionValues.Add(anyQuantity);
			table.Actions[0].ActionValues.Add(setAny);
			var row = new DecisionDef();
			row.ConditionNodes.Add(new ConditionNodeDef(table.Conditions[0].DimensionID, anyQuantity.ValueID));
			row.ActionNodes.Add(new ActionNodeDef(table.Actions[0].DimensionID, setAny.ValueID));
			table.Decisions.Add(row);
			order.RuleElements.Add(new RuleSetDef("SetSize") { Rules = { table } });
			// Saved and reloaded from file, so the None type and the cell's rule element must
			// survive serialization.
			ruleApp.SaveToFile(_path);

			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			{
				Entity entity = session.CreateEntity("Order");
				entity.Fields["Quantity"].SetValue(7);
				session.ApplyRules();
				// Quantity 7 has no special value; the None condition still matches, and the
				// cell's rule sets Size to "Any".
				Assert.Equal("Any", entity.Fields["Size"].Value.ToString());
			}
		}
	}
}
