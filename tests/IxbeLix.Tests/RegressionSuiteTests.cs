using System.IO;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository;
using IxbeLix.Repository.Regression;
using IxbeLix.Repository.Regression.Exceptions;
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
			string location = OrderApp.TempPath(storage == "directory" ? "" : ".testsuite");
			try
			{
				suite.SaveAs(Provider(storage, location));
				TestSuiteDef loaded = TestSuiteDef.LoadFrom(Provider(storage, location));

				Assert.Equal("Orders", loaded.Settings.Name);
				Assert.Equal(ruleApp.Guid, loaded.Settings.RuleAppGuid);
				Assert.Equal(test.Guid, Assert.Single(loaded.RootTestsFolder.Members).ReferencedDefId);
				TestDef loadedTest = loaded.GetTest(test.Guid);
				Assert.Equal("Large order", loadedTest.DisplayName);
				Assert.Equal("Order", loadedTest.RootContextName);
			}
			finally
			{
				if (Directory.Exists(location))
					Directory.Delete(location, true);
				File.Delete(location);
			}
		}

		[Fact]
		public void LoadingAMissingSuiteFileThrowsRuleExceptionAboutAnInvalidSuite()
		{
			var ex = Assert.Throws<RuleException>(() => TestSuiteDef.LoadFrom(new ZipFileTestSuitePersistenceProvider(OrderApp.TempPath(".testsuite"))));

			Assert.IsType<InvalidTestSuiteException>(ex.InnerException);
		}

		[Fact]
		public void SuiteBelowVersion5IsRefusedOnLoad()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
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

			Assert.Throws<MismatchedTestSuiteRuleAppGuidException>(() => suite.ActiveRuleApplicationDef = OrderApp.Create());
		}

		[Fact]
		public void TestWithoutRootContextCannotBeSaved()
		{
			TestSuiteDef suite = TestSuiteDef.Create();
			suite.Settings.Name = "Orders";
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
}
