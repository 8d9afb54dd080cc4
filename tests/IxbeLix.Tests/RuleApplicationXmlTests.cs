using System;
using System.IO;
using System.Linq;
using System.Reflection;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Logging;
using IxbeLix.Repository;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Logging.Loggers;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Vocabulary;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// No test here opens a RuleSession, so the class stays out of the shared licence collection.
	/// </summary>
	public class RuleApplicationXmlTests
	{
		[Fact]
		public void SavedRuleApplicationLoadsBackWithEntityFieldsFormulaRuleAndActions()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			order.Fields.Add(new FieldDef("Discount", DataType.Number));
			var ruleSet = new RuleSetDef("CheckOrder");
			var rule = new SimpleRuleDef("LargeOrder", "Total > 100");
			rule.SubRules.Add(new SetValueActionDef("Discount", "Total * 0.05") { Name = "SetDiscount" });
			rule.SubRules.Add(new FireNotificationActionDef("LargeOrderNotice") { NotificationMessageText = "Large order of {Total}" });
			ruleSet.Rules.Add(rule);
			order.RuleElements.Add(ruleSet);
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				ruleApp.SaveToFile(path);
				RuleApplicationDef loaded = RuleApplicationDef.Load(path);

				EntityDef loadedOrder = loaded.Entities["Order"];
				// Field order is kept: OrderApp's three fields come first, then the Discount added
				// above.
				Assert.Equal(new[] { "Price", "Quantity", "Total", "Discount" }, loadedOrder.Fields.Cast<FieldDef>().Select(f => f.Name));
				Assert.Equal(DataType.Integer, loadedOrder.Fields["Quantity"].DataType);
				Assert.True(loadedOrder.Fields["Total"].IsCalculated);
				Assert.Equal("Price * Quantity", loadedOrder.Fields["Total"].Calc.FormulaText);
				var loadedRuleSet = Assert.IsType<RuleSetDef>(loadedOrder.RuleElements["CheckOrder"]);
				var loadedRule = Assert.IsType<SimpleRuleDef>(Assert.Single(loadedRuleSet.Rules.Cast<RuleElementDef>()));
				Assert.Equal("LargeOrder", loadedRule.Name);
				Assert.Equal("Total > 100", loadedRule.ConditionExpression);
				var setValue = Assert.IsType<SetValueActionDef>(loadedRule.SubRules[0]);
				Assert.Equal("SetDiscount", setValue.Name);
				// The target of a set-value action is kept as formula text holding the field name.
				Assert.Equal("Discount", setValue.Element.FormulaText);
				Assert.Equal("Total * 0.05", setValue.Value.FormulaText);
				var notification = Assert.IsType<FireNotificationActionDef>(loadedRule.SubRules[1]);
				Assert.Equal("LargeOrderNotice", notification.Name);
				Assert.Equal("Large order of {Total}", notification.NotificationMessageText);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void PlainXmlFileLoadsLikeZippedOne()
		{
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				// The assertion below checks that this overload writes plain XML text and not a
				// zipped file.
				OrderApp.Create().SaveToFile(path, true, false);

				// Any byte order mark is trimmed so that only the first real character is checked.
				Assert.StartsWith("<", File.ReadAllText(path).TrimStart('\uFEFF'));
				Assert.Equal("Price * Quantity", RuleApplicationDef.Load(path).Entities["Order"].Fields["Total"].Calc.FormulaText);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SavingOverAnExistingFileReplacesIt()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				ruleApp.SaveToFile(path);
				ruleApp.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * Quantity * 2";
				// The second save goes to the same path and must replace the first file, not fail
				// or append.
				ruleApp.SaveToFile(path);

				Assert.Equal("Price * Quantity * 2", RuleApplicationDef.Load(path).Entities["Order"].Fields["Total"].Calc.FormulaText);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void LoadedRuleApplicationIsUnmodifiedUntilItChanges()
		{
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				OrderApp.Create().SaveToFile(path);
				RuleApplicationDef loaded = RuleApplicationDef.Load(path);
				// A def freshly loaded from a file must report no changes.
				Assert.False(loaded.IsModified());

				loaded.Entities["Order"].Fields.Add(new FieldDef("Discount", DataType.Number));

				Assert.True(loaded.IsModified());
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void CancelledRenameKeepsTheNameAndTheFormulasUsingIt()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			// The field's own Renaming event cancels the first rename.
			order.Fields["Price"].Renaming += (sender, e) => e.Cancel = true;
			// The app-wide DefRenaming event cancels the second; |= keeps a cancel already set by
			// another handler.
			ruleApp.DefRenaming += (sender, e) => e.Cancel |= e.Def.Name == "Quantity";

			order.Fields["Price"].Name = "UnitPrice";
			order.Fields["Quantity"].Name = "Count";

			// Only the first two fields were renamed, so only they are compared.
			Assert.Equal(new[] { "Price", "Quantity" }, order.Fields.Cast<FieldDef>().Take(2).Select(f => f.Name));
			// Because neither rename took effect, the formula that uses both names is left as it
			// was.
			Assert.Equal("Price * Quantity", order.Fields["Total"].Calc.FormulaText);
		}

		[Fact]
		public void DefsRemovedFromALoadedRuleApplicationAreNoLongerFoundByGuid()
		{
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				OrderApp.CreateWithDiscountRule().SaveToFile(path);
				RuleApplicationDef loaded = RuleApplicationDef.Load(path);
				EntityDef order = loaded.Entities["Order"];
				var ruleSet = (RuleSetDef)order.RuleElements["CheckOrder"];
				// The defs are captured before removal, because afterwards they can no longer be
				// reached by name.
				RuleRepositoryDefBase[] removed = { order.Fields["Discount"], ruleSet.Rules[0], order };

				// Three removal paths are covered: removing one item, clearing a collection, and
				// removing the parent entity.
				order.Fields.Remove(removed[0]);
				ruleSet.Rules.Clear();
				loaded.Entities.Remove(order);

				// The GUID index must drop every removed def, not just the one removed directly.
				Assert.All(removed, def => Assert.Null(loaded.LookupItem(def.Guid)));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ARemovedEntitysFieldsAndRuleSetsAreNoLongerFoundByGuid()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			var customer = new EntityDef("Customer");
			customer.Fields.Add(new FieldDef("Name", DataType.String));
			ruleApp.Entities.Add(customer);
			// The loaded copy has its own GUID index, and the removal is done on that copy.
			RuleApplicationDef loaded = RuleApplicationDef.LoadXml(ruleApp.GetXml());
			EntityDef order = loaded.Entities["Order"];
			RuleRepositoryDefBase[] removed = { order.Fields["Price"], order.RuleElements["CheckOrder"] };
			FieldDef name = loaded.Entities["Customer"].Fields["Name"];

			loaded.Entities.Remove(order);

			Assert.All(removed, def => Assert.Null(loaded.LookupItem(def.Guid)));
			// Only defs under the removed entity drop out; another entity's field stays in the
			// index.
			Assert.Same(name, loaded.LookupItem(name.Guid));
		}

		[Fact]
		public void LoadingAMissingFileThrowsRuleExceptionNamingThePath()
		{
			// Nothing is ever written to this path, so the load finds no file.
			string path = OrderApp.TempPath(".ruleapp");

			// A missing file is reported as a RuleException, not as a raw IO exception.
			var ex = Assert.Throws<RuleException>(() => RuleApplicationDef.Load(path));

			Assert.Contains(path, ex.Message);
		}

		[Fact]
		public void RuleSetEntityAndRuleAppMatchTheTextOfTheirRulesWhenAskedToRecurse()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			EntityDef order = ruleApp.Entities["Order"];

			foreach (RuleRepositoryDefBase def in new RuleRepositoryDefBase[] { order.RuleElements["CheckOrder"], order, ruleApp })
			{
				// The search ignores case, so "total" matches "Total" in an expression of a rule
				// below each container.
				Assert.Equal(RuleTextSearchContext.Expressions, def.ContainsText(RuleTextSearchContext.Expressions, "total", true));
				Assert.Equal(RuleTextSearchContext.Name, def.ContainsText(RuleTextSearchContext.Name, "largeorder", true));
				// Without recursion, only the container's own name is searched, and none of these
				// names contains "largeorder".
				Assert.Equal(RuleTextSearchContext.None, def.ContainsText(RuleTextSearchContext.Name, "largeorder", false));
			}
		}

		[Fact]
		public void EntityAndRuleAppMatchTheTextOfComplexChildFieldsAndDecisionRuleSetsWhenAskedToRecurse()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			EntityDef order = ruleApp.Entities["Order"];
			var address = new FieldDef("Address", DataType.Complex);
			// The searched text lies inside a string literal in the formula of a child field of a
			// complex field.
			address.Fields.Add(new FieldDef("Label", "\"Ship to \" & Price", DataType.String));
			order.Fields.Add(address);
			var approve = new DecisionDef("Approve");
			var decide = new RuleSetDef("Decide");
			decide.Rules.Add(new FireNotificationActionDef("Approved") { NotificationMessageText = "approved" });
			approve.RuleSets.Add(decide);
			ruleApp.Decisions.Add(approve);

			Assert.Equal(RuleTextSearchContext.Expressions, order.ContainsText(RuleTextSearchContext.Expressions, "ship to", true));
			Assert.Equal(RuleTextSearchContext.Expressions, ruleApp.ContainsText(RuleTextSearchContext.Expressions, "ship to", true));
			// The notification action inside a decision's rule set is reached only when the search
			// recurses into decisions.
			Assert.Equal(RuleTextSearchContext.Name, ruleApp.ContainsText(RuleTextSearchContext.Name, "approved", true));
		}

		[Fact]
		public void RuleAppSearchPassesOverVocabularyTemplateTextThatWasNeverSet()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Vocabulary = new VocabularyDef();
			ruleApp.Vocabulary.Templates.Add(new ExecuteRulesetTemplateDef { Name = "Run" });
			ruleApp.Vocabulary.Templates.Add(new ExecuteMemberRulesetTemplateDef { Name = "RunEach", TargetRulesetName = "Check" });
			ruleApp.Vocabulary.Templates.Add(new ExpressionTemplateDef { Name = "Dbl", ExpressionPrototype = "2 * 2" });
			ruleApp.Vocabulary.Templates.Add(new NotificationTemplateDef { Name = "Warn", MessagePrototype = "too big" });
			ruleApp.Vocabulary.Templates.Add(new ExecuteDecisionTemplateDef { Name = "RunDecision" });
			// A new template has no menu group, prototype or placeholder description.
			var clear = new ClearCollectionTemplateDef { Name = "ClearLines" };
			clear.Placeholders.Add(new TemplatePlaceholderDef("lines"));
			ruleApp.Vocabulary.Templates.Add(clear);
			// All three contexts are asked for, and only Name may match: "run" appears in the
			// template names and in no expression or comment.
			var all = RuleTextSearchContext.Name | RuleTextSearchContext.Comments | RuleTextSearchContext.Expressions;

			// Templates whose text was never set must be passed over during the search without
			// throwing.
			Assert.Equal(RuleTextSearchContext.Name, ruleApp.ContainsText(all, "run", true));
		}

		[Fact]
		public void LoadingFromOutsideTheLibraryWritesTheLoadLineToTheRepositoryLog()
		{
			string path = OrderApp.TempPath(".ruleapp");
			// This reaches into the private logger list of Log by reflection so that the log can
			// be read here.
			FieldInfo loggers = typeof(Log).GetField("_loggers", BindingFlags.Instance | BindingFlags.NonPublic);
			// The configured loggers are kept so that the finally block can put them back for the
			// other tests.
			object configuredLoggers = loggers.GetValue(Global.Log);
			TextWriter console = Console.Out;
			var output = new StringWriter();
			try
			{
				OrderApp.Create().SaveToFile(path);
				// An Info-level console logger is enough to catch the successful-load line.
				loggers.SetValue(Global.Log, new Lazy<LoggerBase[]>(() => new LoggerBase[] { new ConsoleLogger { Level = LogLevel.Info } }));
				Console.SetOut(output);
				// Array.ConvertAll and Select make the calls from outside the library; this assembly's name counts as the library's.
				Array.ConvertAll(new[] { path }, RuleApplicationDef.Load);
				// Single forces the lazy Select to run; without it, LoadXml would never be called.
				new[] { OrderApp.Create().GetXml() }.Select(RuleApplicationDef.LoadXml).Single();
			}
			finally
			{
				// The console and loggers are restored before the asserts, so a failed assertion
				// leaves neither redirected.
				Console.SetOut(console);
				loggers.SetValue(Global.Log, configuredLoggers);
				File.Delete(path);
			}

			// The output is read only after the finally block, once the console writer has been
			// put back.
			Assert.Contains("RuleApplicationDef.Load: Successfully loaded ruleapp 'OrderApp'", output.ToString());
			Assert.Contains("RuleApplicationDef.LoadXml: Successfully loaded ruleapp 'OrderApp'", output.ToString());
		}
	}
}
