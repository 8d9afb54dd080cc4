using System.IO;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Classifications;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.Vocabulary.DefTemplates;
using Xunit;

namespace IxbeLix.Tests
{
	/// <summary>
	/// Validate returns the errors rather than throwing. SaveToFile throws when there are any.
	/// </summary>
	public class ValidationTests
	{
		[Fact]
		public void WellFormedRuleApplicationHasNoValidationErrors()
		{
			// The base app must validate clean, so each error below comes only from the change its
			// test makes.
			Assert.Empty(OrderApp.Create().Validate());
		}

		[Fact]
		public void DuplicateFieldNameIsReported()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// OrderApp already declares Price.
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Price", DataType.Number));

			Assert.Contains(ruleApp.Validate(), e => e.Message.Contains("'Price' already declared"));
		}

		[Theory]
		[InlineData("1Price")]
		[InlineData("Unit Price")]
		public void InvalidFieldNameIsReported(string name)
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Fields.Add(new FieldDef(name, DataType.Number));

			Assert.Contains(ruleApp.Validate(), e => e.Message.Contains("'" + name + "' is not a valid name"));
		}

		[Fact]
		public void CalculatedFieldWithoutFormulaIsReported()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// A whitespace-only formula counts as missing.
			ruleApp.Entities["Order"].Fields["Total"].Calc.FormulaText = " ";

			Assert.Contains(ruleApp.Validate(), e => e.AuthoringErrorCode == AuthoringErrorCode.CalculationIsRequired);
		}

		[Fact]
		public void FeaturesTheTargetPlatformDoesNotSupportAreReported()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Classifications.Add(new ClassificationDef { DisplayName = "Big Order", Expression = "Total > 100" });
			ruleApp.UdfLibraries.Add(new UdfLibraryDef("Helpers"));
			ruleApp.AuthoringSettings.TargetPlatform = TargetPlatform.JavaScript;

			// Sorted so the check ignores report order. Exactly these two errors must appear.
			Assert.Equal(new[] { "PlatformNotSupportedClassification", "PlatformNotSupportedUdf" }, ruleApp.Validate().Select(e => e.AuthoringErrorCode.ToString()).OrderBy(c => c));
		}

		[Fact]
		public void WebServiceTemplateNamingADatabaseEndpointIsValidated()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.EndPoints.Add(new DatabaseConnection("Db", "Server=x"));
			ruleApp.Vocabulary = new VocabularyDef();
			ruleApp.Vocabulary.Templates.Add(new ExecuteWebServiceTemplateDef { Name = "Call", MenuGroup = "Calls", BusinessLanguagePrototype = "call", WebServiceEndPointName = "Db", OperationName = "Op" });

			// The template names a database connection, and Validate still reports no errors for
			// it.
			Assert.Empty(ruleApp.Validate());
		}

		[Fact]
		public void SaveToFileRefusesAnInvalidRuleApplicationAndWritesNothing()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Fields.Add(new FieldDef("Price", DataType.Number));
			string path = OrderApp.TempPath(".ruleapp");
			try
			{
				var ex = Assert.Throws<ValidationFailureException>(() => ruleApp.SaveToFile(path));

				Assert.NotEmpty(ex.Errors);
				// The file must not be created when validation fails.
				Assert.False(File.Exists(path));
			}
			finally
			{
				// File.Delete does not throw when the file does not exist.
				File.Delete(path);
			}
		}
	}
}
