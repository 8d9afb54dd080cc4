using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Constraints;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.UDFs;
using IxbeLix.Repository.ValueLists;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.Vocabulary.DefTemplates;
using Xunit;

namespace IxbeLix.Tests
{
	public class DifferencesTests
	{
		[Fact]
		public void ChangedFormulaIsReportedAsAModifiedField()
		{
			RuleApplicationDef original = OrderApp.Create();
			// The copy from LoadXml keeps the Guids of the original, which the asserts on
			// message.Guid rely on. Edits to the copy leave the original untouched.
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			edited.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * Quantity * 2";

			RuleRepositoryDifferenceMessageCollection messages = new DefComparer(original, edited).FindDifferences();

			// Exactly one Modified message must come out, and it must name the field, not its
			// entity.
			RuleRepositoryDifferenceMessage message = Assert.Single(messages, m => m.DifferenceType == RuleRepositoryDifferenceType.Modified);
			Assert.Equal("Order.Total", message.AuthoringName);
			Assert.Equal(original.Entities["Order"].Fields["Total"].Guid, message.Guid);
			// The new formula text appears quoted in the message.
			Assert.Contains("'Price * Quantity * 2'", message.Message);
		}

		[Fact]
		public void IdenticalCopiesHaveNoDifferences()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef copy = RuleApplicationDef.LoadXml(original.GetXml());

			Assert.Empty(new DefComparer(original, copy).FindDifferences());
		}

		[Fact]
		public void ConstraintEditedOnlyInItsNotFlagReportsNoChangedValue()
		{
			RuleApplicationDef original = OrderApp.Create();
			FieldConstraintDefCollection constraints = original.Entities["Order"].Fields["Quantity"].Constraints;
			constraints.Add(new BetweenDef { FirstValue = 1, SecondValue = 99 });
			constraints.Add(new GreaterThanOrEqualDef(1));
			constraints.Add(new LessThanOrEqualDef(99));
			constraints.Add(new GreaterThanDef(0));
			constraints.Add(new LessThanDef(100));
			constraints.Add(new EqualsDef { Value = 5 });
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			FieldConstraintDefCollection editedConstraints = edited.Entities["Order"].Fields["Quantity"].Constraints;

			// The loop indexes both collections alike, which relies on the copy keeping constraint
			// order. Each constraint is compared on its own.
			for (int i = 0; i < constraints.Count; i++)
			{
				((FieldConstraintDef)editedConstraints[i]).Not = true;
				// Flipping only Not must give at least one message, but none of them may claim a
				// value changed.
				var messages = new DefComparer(constraints[i], editedConstraints[i]).FindDifferences();
				Assert.NotEmpty(messages);
				Assert.DoesNotContain(messages, m => m.Message.Contains("value"));
			}
		}

		[Fact]
		public void AComparerAskedAgainFindsTheSameDifferences()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			edited.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * Quantity * 2";
			var comparer = new DefComparer(original, edited);
			comparer.FindDifferences();

			// A second FindDifferences call must not add to the first: there is still exactly one
			// Modified message.
			Assert.Single(comparer.FindDifferences(), m => m.DifferenceType == RuleRepositoryDifferenceType.Modified);
		}

		[Fact]
		public void AddedAndRemovedFieldsAreReportedOnTheirEntity()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			EntityDef order = edited.Entities["Order"];
			order.Fields.Add(new FieldDef("Tax", DataType.Number));
			order.Fields.Remove(order.Fields["Quantity"]);

			var messages = new DefComparer(original, edited).FindDifferences()
				.Select(m => m.DifferenceType + ": " + m.Message).OrderBy(m => m);

			// The messages are sorted because their order is not part of the contract.
			Assert.Equal(new[] { "Deleted: 'Quantity' was deleted from 'Order'", "Inserted: 'Tax' was inserted into 'Order'" }, messages);
		}

		[Fact]
		public void AddedAndChangedInlineValueListItemsAreReported()
		{
			RuleApplicationDef original = OrderApp.Create();
			var sizes = new InlineValueListDef("Sizes");
			sizes.Items.Add(new ValueListItemDef("S"));
			original.DataElements.Add(sizes);
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			var editedSizes = (InlineValueListDef)edited.DataElements["Sizes"];
			editedSizes.Items[0].DisplayText = "Small";
			editedSizes.Items.Add(new ValueListItemDef("M"));

			// The new item M has a Guid the original never had, so only the list and the
			// relabelled S are looked for.
			var guids = new DefComparer(original, edited).FindDifferences().Select(m => m.Guid).ToList();

			Assert.Contains(sizes.Guid, guids);
			Assert.Contains(sizes.Items[0].Guid, guids);
		}

		[Fact]
		public void OneChangedInlineValueListItemIsReportedOnce()
		{
			RuleApplicationDef original = OrderApp.Create();
			var regions = new InlineValueListDef("Regions");
			regions.Items.Add(new ValueListItemDef("North"));
			regions.Items.Add(new ValueListItemDef("South"));
			original.DataElements.Add(regions);
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			((InlineValueListDef)edited.DataElements["Regions"]).Items[1].DisplayText = "The South";

			// One changed item gives exactly one message, carried by the item rather than by its
			// list.
			RuleRepositoryDifferenceMessage message = Assert.Single(new DefComparer(original, edited).FindDifferences());

			Assert.Equal(regions.Items[1].Guid, message.Guid);
		}

		[Fact]
		public void ChangedFireAndRunModesOfAnEntityRuleSetAreReported()
		{
			RuleApplicationDef original = OrderApp.CreateWithDiscountRule();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			var ruleSet = (RuleSetDef)edited.Entities["Order"].RuleElements["CheckOrder"];
			ruleSet.FireMode = RuleSetFireMode.Explicit;
			ruleSet.RunMode = RuleSetRunMode.Optimized;

			var messages = new DefComparer(original, edited).FindDifferences().Select(m => m.Message).OrderBy(m => m);

			// The old values Auto and Sequential are the modes the rule set had before the edit.
			Assert.Equal(new[] { "fire mode changed from 'Auto' to 'Explicit'", "run mode changed from 'Sequential' to 'Optimized'" }, messages);
		}

		[Fact]
		public void ChangedCountsOfSqlQueryTemplateParametersAndColumnMappingsAreReported()
		{
			RuleApplicationDef original = OrderApp.Create();
			var query = new ExecuteSqlQueryTemplateDef { Name = "Lookup" };
			query.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef("p1", "Price", DataType.Number, SqlQueryParmDef.ParameterDirection.Input));
			query.ParameterValues.Add(new ExecuteSqlQueryActionParameterValueDef("p2", "Quantity", DataType.Integer, SqlQueryParmDef.ParameterDirection.Input));
			original.Vocabulary = new VocabularyDef();
			original.Vocabulary.Templates.Add(query);
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			var editedQuery = (ExecuteSqlQueryTemplateDef)edited.Vocabulary.Templates["Lookup"];
			// Removing p2 leaves one parameter and adding one mapping gives one, so both counts
			// change: 2 to 1 and 0 to 1.
			editedQuery.ParameterValues.RemoveAt(1);
			editedQuery.ColumnMappings.Add(new NameExpressionPairDef("Total", "Price"));

			var messages = new DefComparer(original, edited).FindDifferences()
				.Where(m => m.Guid == query.Guid).Select(m => m.Message).OrderBy(m => m);

			Assert.Equal(new[] { "ColumnMappings count changed from '0' to '1'", "ParameterValues count changed from '2' to '1'" }, messages);
		}

		[Fact]
		public void AddedUdfLibraryAndDecisionAreReportedOnTheApplication()
		{
			RuleApplicationDef original = OrderApp.Create();
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			edited.UdfLibraries.Add(new UdfLibraryDef("Helpers"));
			edited.Decisions.Add(new DecisionDef("Approve"));

			var messages = new DefComparer(original, edited).FindDifferences()
				.Select(m => m.DifferenceType + ": " + m.Message).OrderBy(m => m);

			// Both additions are reported against the application, named here by its own name.
			Assert.Equal(new[] { "Inserted: 'Approve' was inserted into 'OrderApp'", "Inserted: 'Helpers' was inserted into 'OrderApp'" }, messages);
		}

		[Fact]
		public void AWorkflowSourceSetOnOneSideOnlyIsReportedAsAChangedSource()
		{
			RuleApplicationDef original = OrderApp.Create();
			original.EndPoints.Add(new WorkflowDef("Flow"));
			RuleApplicationDef edited = RuleApplicationDef.LoadXml(original.GetXml());
			((WorkflowDef)edited.EndPoints["Flow"]).WorkflowSource = new WorkflowDef.CompiledWorkflowSourceDef();

			// The source is set on one side only. In either direction of comparison it must be
			// reported once.
			Assert.Single(new DefComparer(original, edited).FindDifferences(), m => m.Message.Contains("workflow source"));
			Assert.Single(new DefComparer(edited, original).FindDifferences(), m => m.Message.Contains("workflow source"));
		}
	}
}
