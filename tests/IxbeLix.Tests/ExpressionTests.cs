/*
 * Parses formulas with Expression and checks the node tree, operator precedence, function calls,
 * and that the tree writes back to the same text. It also builds whole rule applications with
 * BuildEngine to see which authoring errors come out, and checks that changing a template's
 * placeholders rewrites formulas that call it. Parser tests need no rule application; build tests
 * start from OrderApp and break one part of it. CompileErrors gathers a build's errors as
 * BuildErrorInfo for the asserts.
 */
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Vocabulary;
using Xunit;

namespace IxbeLix.Tests
{
	public class ExpressionTests
	{
		[Fact]
		public void FormulaParsesIntoATreeOfOperatorsFieldsAndLiterals()
		{
			var expression = new Expression("Price * (Quantity + 1)");

			// The parentheses put the sum under the multiply as its right child, so multiply is
			// the root.
			var multiply = Assert.IsType<OperatorNode>(expression.RootNode);
			Assert.Equal("multiply", multiply.Name);
			Assert.Equal("Price", Assert.IsType<FieldNode>(multiply.LeftNode).Name);
			var plus = Assert.IsType<OperatorNode>(multiply.RightNode);
			Assert.Equal("plus", plus.Name);
			Assert.Equal("Quantity", Assert.IsType<FieldNode>(plus.LeftNode).Name);
			// The literal is read through its string form, 1.
			Assert.Equal("1", Assert.IsAssignableFrom<LiteralNode>(plus.RightNode).LiteralStringValue);
			Assert.Empty(expression.GetErrors());
		}

		[Theory]
		[InlineData("1 + 2 * 3", "plus")]
		[InlineData("2 * 3 + 1", "plus")]
		[InlineData("A and B or C", "or")]
		[InlineData("A or B and C", "or")]
		[InlineData("Price + 1 > 10", "gt")]
		public void LowestPrecedenceOperatorBecomesTheRoot(string formula, string rootOperator)
		{
			// The root is the operator that binds least. In 1 + 2 * 3 and in 2 * 3 + 1 the
			// multiply goes under plus wherever it stands, and and binds tighter than or.
			Assert.Equal(rootOperator, Assert.IsType<OperatorNode>(new Expression(formula).RootNode).Name);
		}

		[Fact]
		public void LogicalFunctionCallFollowedByAnOperatorParsesAsAFunction()
		{
			// Or here is a call with two arguments, not the or operator: the tree is (Flag = Or(A,
			// B)) and C, with the call as the right side of the equals.
			var and = Assert.IsType<OperatorNode>(new Expression("Flag = Or(A, B) and C").RootNode);

			Assert.Equal("and", and.Name);
			var equal = Assert.IsType<OperatorNode>(and.LeftNode);
			Assert.Equal(2, Assert.IsType<FunctionNode>(equal.RightNode).Arguments.Count);
		}

		[Fact]
		public void FunctionCallParsesWithItsArguments()
		{
			var max = Assert.IsType<FunctionNode>(new Expression("Max(Price, 3)").RootNode);

			Assert.Equal("Max", max.Name);
			Assert.Equal(2, max.Arguments.Count);
			Assert.Equal("Price", Assert.IsType<FieldNode>(max.Arguments[0]).Name);
		}

		[Theory]
		[InlineData("Price * (Quantity + 1)")]
		[InlineData("Max(Price, 3)")]
		[InlineData("Order.Price > 10")]
		[InlineData("\"Order \" & Name")]
		[InlineData("-Price >= 1.5")]
		[InlineData("A and B or C")]
		public void ParsedFormulaIsWrittenBackUnchanged(string formula)
		{
			// Spacing, parentheses, quoted text, dotted names and unary minus must all come back
			// exactly as written.
			Assert.Equal(formula, new Expression(formula).RootNode.BuildNodeExpression());
		}

		[Fact]
		public void UnbalancedParenthesisThrowsExpressionParseException()
		{
			// The missing closing parenthesis throws in the constructor itself.
			Assert.Throws<ExpressionParseException>(() => new Expression("Price * (Quantity"));
		}

		[Fact]
		public void CompilingReportsAnUnknownFieldInAFormula()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			// Only Total's formula is broken, so exactly one error is expected, and it names the
			// unknown field in quotes.
			ruleApp.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * Missing";

			var errors = CompileErrors(ruleApp);

			var error = Assert.Single(errors);
			Assert.Equal(AuthoringErrorCode.UnableToResolveNameInContext, error.AuthoringErrorCode);
			Assert.Contains("'Missing'", error.UserMessage);
		}

		[Fact]
		public void CompilingReportsAFormulaThatDoesNotParse()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			ruleApp.Entities["Order"].Fields["Total"].Calc.FormulaText = "Price * (Quantity";

			// The broken formula that makes the Expression constructor throw comes out of a build
			// as an error code instead, without the build throwing.
			Assert.Equal(AuthoringErrorCode.UnableToParseExpression, Assert.Single(CompileErrors(ruleApp)).AuthoringErrorCode);
		}

		[Fact]
		public void CompilingAValidRuleApplicationGivesNoErrors()
		{
			Assert.Empty(CompileErrors(OrderApp.Create()));
		}

		[Fact]
		public void CompilingAnAppWithAnUnknownCategoryNamesTheApp()
		{
			RuleApplicationDef ruleApp = OrderApp.CreateWithDiscountRule();
			ruleApp.Name = "ShopApp";
			// Pricing is a category the application never defines, so the build gives errors, but
			// the info still carries the application's name.
			ruleApp.Entities["Order"].RuleElements["CheckOrder"].AssignedCategories.Add("Pricing");

			RuleApplicationInfo info = BuildEngine.BuildRuleApplicationInfo(ruleApp, PlatformValidation.IxbeLix);

			Assert.NotEmpty(info.Errors);
			Assert.Equal("ShopApp", info.Name);
		}

		[Fact]
		public void DroppedTemplatePlaceholderIsRemovedFromAFormulaWhoseLaterCallLacksIt()
		{
			RuleApplicationDef ruleApp = OrderApp.Create();
			var scale = new ExpressionTemplateDef { Name = "Scale", ExpressionPrototype = "$a$ * $b$" };
			scale.Placeholders.Add(new TemplatePlaceholderDef("a"));
			scale.Placeholders.Add(new TemplatePlaceholderDef("b"));
			ruleApp.Vocabulary = new VocabularyDef();
			ruleApp.Vocabulary.Templates.Add(scale);
			FieldDef total = ruleApp.Entities["Order"].Fields["Total"];
			// The first call passes both placeholders and the second passes only a.
			total.Calc.FormulaText = "Scale(a:Price, b:2) + Scale(a:Quantity)";

			var placeholders = new TemplatePlaceholderDefCollection();
			placeholders.Add(new TemplatePlaceholderDef("a"));
			// Replacing the collection with one that has only a is what rewrites the formula: b:2
			// leaves the first call, and the second call is untouched.
			scale.Placeholders = placeholders;

			Assert.Equal("Scale(a:Price) + Scale(a:Quantity)", total.Calc.FormulaText);
		}

		private static BuildErrorInfo[] CompileErrors(RuleApplicationDef ruleApp)
		{
			// Errors is cast to BuildErrorInfo so tests can read each error's code and message.
			return BuildEngine.BuildRuleApplicationInfo(ruleApp, PlatformValidation.IxbeLix).Errors.Cast<BuildErrorInfo>().ToArray();
		}
	}
}
