using System;
using System.IO;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using IxbeLix.Repository.Regression.Exceptions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;
using Xunit;

namespace IxbeLix.Tests
{
	public class RegressionSuiteTests
	{
		[Theory]
		[InlineData("zip file")]
		[InlineData("directory")]
		public void SavedSuiteLoadsBackThroughItsPersistenceProvider(string storage)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.ActiveRuleApplicationDef = ruleApp;
			suite.Settings.Name = "Orders";
			var test = new TestDef(TestContextDef.Create(ruleApp.Entities["Order"])) { DisplayName = "Large order" };
			suite.RootTestsFolder.Members.Add(test);
			// Directory storage gets a bare path, while the zip file gets a ".testsuite"
			// extension.
			string location = OrderApp.TempPath(storage == "directory" ? "" : ".testsuite");
			try
			{
				suite.SaveAs(Provider(storage, location));
				// A fresh provider on the same location means the load reads only what was
				// written.
				TestSuiteDef loaded = TestSuiteDef.LoadFrom(Provider(storage, location));

				Assert.Equal("Orders", loaded.Settings.Name);
				Assert.Equal(ruleApp.Guid, loaded.Settings.RuleAppGuid);
				// The root folder holds a reference by Guid rather than the test itself, so the
				// test is fetched through GetTest.
				Assert.Equal(test.Guid, Assert.Single(loaded.RootTestsFolder.Members).ReferencedDefId);
				TestDef loadedTest = loaded.GetTest(test.Guid);
				Assert.Equal("Large order", loadedTest.DisplayName);
				Assert.Equal("Order", loadedTest.RootContextName);
			}
			finally
			{
				// A directory suite is removed recursively. File.Delete does not throw for a path
				// that is not there, so both storages clean up.
				if (Directory.Exists(location))
					Directory.Delete(location, true);
				File.Delete(location);
			}
		}

		[Fact]
		public void DeletedTestIsGoneFromTheSavedSuiteAndTheOneSavedAs()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.ActiveRuleApplicationDef = ruleApp;
			var t1 = new TestDef(TestContextDef.Create(ruleApp.Entities["Order"])) { DisplayName = "t1" };
			var t2 = new TestDef(TestContextDef.Create(ruleApp.Entities["Order"])) { DisplayName = "t2" };
			suite.RootTestsFolder.Members.Add(t1);
			suite.RootTestsFolder.Members.Add(t2);
			string location = OrderApp.TempPath(".testsuite");
			string copy = OrderApp.TempPath(".testsuite");
			try
			{
				suite.SaveAs(new ZipFileTestSuitePersistenceProvider(location));
				// Save with no argument writes back to the location of the last SaveAs, so the
				// deletion must reach that file.
				suite.DeleteTest(t2);
				suite.Save();
				Assert.Null(TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(location)).GetTest(t2.Guid));

				// Saving to a second location must not bring the deleted test back.
				suite.SaveAs(new ZipFileTestSuitePersistenceProvider(copy));
				TestSuiteDef savedAs = TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(copy));
				Assert.Null(savedAs.GetTest(t2.Guid));
				Assert.Equal("t1", savedAs.GetTest(t1.Guid).DisplayName);
			}
			finally
			{
				File.Delete(location);
				File.Delete(copy);
			}
		}

		[Fact]
		public void LoadingAMissingSuiteFileThrowsRuleExceptionAboutAnInvalidSuite()
		{
			// A path with no suite file is reported as a RuleException that wraps
			// InvalidTestSuiteException.
			var ex = Assert.Throws<RuleException>(() => TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(OrderApp.TempPath(".testsuite"))));

			Assert.IsType<InvalidTestSuiteException>(ex.InnerException);
		}

		[Fact]
		public void SuiteBelowVersion5IsRefusedOnLoad()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
			// The saved file carries version 4, and loading refuses it with a message that names
			// the version.
			suite.Settings.Version = 4;
			string location = OrderApp.TempPath(".testsuite");
			try
			{
				suite.SaveAs(new ZipFileTestSuitePersistenceProvider(location));

				var ex = Assert.Throws<TestSuiteInvalidVersionException>(() => TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(location)));
				Assert.Contains("version 4", ex.Message);
			}
			finally
			{
				File.Delete(location);
			}
		}

		[Fact]
		public void SuiteRefusesARuleApplicationWithAnotherGuid()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.ActiveRuleApplicationDef = OrderApp.Create();

			// Each OrderApp.Create gives a rule application with its own Guid, so once one is
			// attached a second is refused.
			Assert.Throws<MismatchedTestSuiteRuleAppGuidException>(() => suite.ActiveRuleApplicationDef = OrderApp.Create());
		}

		/// <summary>
		/// A test can be rooted on an independent rule set, which has no owning entity; attaching the rule
		/// application accepts it, as it does a data state rooted on a rule set.
		/// </summary>
		[Fact]
		public void TestRootedOnAnIndependentRuleSetIsAcceptedWithItsRuleApplication()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var ruleSet = new RuleSetDef("ApplyDiscount");
			ruleApp.RuleSets.Add(ruleSet);
			TestSuiteDef suite = TestSuiteDef.Create();
			var test = new TestDef(TestContextDef.Create(ruleSet)) { DisplayName = "Discount" };
			suite.RootTestsFolder.Members.Add(test);

			// The rule application is attached after the test is added, so its rule-set root is
			// resolved at this step.
			suite.ActiveRuleApplicationDef = ruleApp;

			Assert.Equal("ApplyDiscount", test.RootContextName);
			Assert.Same(ruleApp, suite.ActiveRuleApplicationDef);
		}

		[Fact]
		public void TestWithoutRootContextCannotBeSaved()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.Settings.Name = "Orders";
			// A test with no root context must make the save throw. The finally block still
			// removes anything partly written.
			suite.RootTestsFolder.Members.Add(new TestDef { DisplayName = "No context" });
			string location = OrderApp.TempPath(".testsuite");
			try
			{
				Assert.Throws<RuleException>(() => suite.SaveAs(new ZipFileTestSuitePersistenceProvider(location)));
			}
			finally
			{
				File.Delete(location);
			}
		}

		private static TestSuitePersistenceProvider Provider(string storage, string location)
		{
			return storage == "directory"
				? new DirectoryTestSuitePersistenceProvider(location)
				: (TestSuitePersistenceProvider)new ZipFileTestSuitePersistenceProvider(location);
		}
	}

	/// <summary>
	/// The data-state half of running a test: the project holds no suite runner, so this goes the way a tester
	/// joins a data state to a session (session state kept as the data state's test scenario, loaded into a new session).
	/// </summary>
	[Collection(SharedLicenseValidatorCollection.Name)]
	public class RegressionDataStateTests : IDisposable
	{
		private readonly string _path = OrderApp.TempPath(".ruleapp");
		private readonly string _suitePath = OrderApp.TempPath(".testsuite");

		public RegressionDataStateTests()
		{
			// This class shares the licence collection, so it never runs in parallel with others
			// that mark the licence.
			ServerLicence.MarkValidated();
			OrderApp.CreateWithDiscountRule().SaveToFile(_path);
		}

		public void Dispose()
		{
			File.Delete(_path);
			File.Delete(_suitePath);
		}

		[Fact]
		public void DataStateScenarioSavedInASuiteLoadsIntoANewSessionAsItsRootEntity()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.Settings.Name = "Orders";
			var dataState = new DataStateDef { DisplayName = "Five at 30", RootEntityName = "Order" };
			// This session only produces the scenario. A second session below must rebuild the
			// entity from the suite alone.
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			using (var scenario = new MemoryStream())
			{
				Entity order = session.CreateEntity("Order");
				order.Fields["Price"].SetValue(30m);
				order.Fields["Quantity"].SetValue(5);
				session.SaveState(scenario, false, order);
				// The stream is rewound so the data state reads the scenario from its start.
				scenario.Position = 0;
				dataState.LoadTestScenario(scenario);
			}
			suite.RootDataFolder.Members.Add(dataState);
			suite.SaveAs(new ZipFileTestSuitePersistenceProvider(_suitePath));

			DataStateDef loaded = TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(_suitePath)).GetDataState(dataState.Guid);
			// A new session proves the entity comes from the reloaded suite and not from the first
			// session.
			using (var session = new RuleSession(new FileSystemRuleApplicationReference(_path)))
			using (var scenario = new MemoryStream())
			{
				loaded.SaveTestScenario(scenario);
				scenario.Position = 0;
				var order = Assert.IsType<Entity>(session.LoadState(scenario));
				session.ApplyRules();

				// Price 30 × Quantity 5 = 150, which also crosses the large-order threshold that
				// raises the single notification.
				Assert.Equal(150m, Convert.ToDecimal(order.Fields["Total"].Value.ToObject()));
				Assert.Equal("Large order of 150", Assert.Single(session.GetNotifications()).Message);
			}
		}
	}
}
