/*
 * Describes the assertion that a collection has an exact number of members, and converts between
 * an AssertionDef and a two-argument FunctionNode. ToExpression builds the function from the
 * definition's target path and expected count. FromExpression reads such a function back into a
 * definition and then validates it. ExpressionTemplate supplies the editing template. The static
 * name and argument arrays are shared by all three, so the same two names appear in the template
 * placeholders, the built expression and the parsed expression.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class CollectionCountIsXAssertionInfo : AssertionTypeInfo
	{
		/// <summary>
		/// An enum's ToString gives the member name, so the function is called
		/// "CollectionCountIsX"; FromExpression rejects a function with any other name.
		/// </summary>
		private static readonly string _functionName = AssertionType.CollectionCountIsX.ToString();
		/// <summary>
		/// Order matters: index 0 is the collection and index 1 the expected count, in the
		/// template, ToExpression and FromExpression alike.
		/// </summary>
		private static readonly string[] _args = new[] { "name", "value" };

		public CollectionCountIsXAssertionInfo() :
			base(AssertionType.CollectionCountIsX)
		{
		}

		public override bool HasExpectedValue => true;

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} has exactly {1} members", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}

		public override string DisplayName => "Collection has exactly [#] members";

		internal override string CustomFunctionName => _functionName;

		internal override string[] Args => _args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				var newRule = CreateBaseTemplate();
				newRule.DisplayName = "Collection has exactly [#] members";
				// With the two names this yields "Collection $name$ has exactly $value$ members";
				// the names between dollar signs are the keys used for Placeholders below.
				newRule.BusinessLanguagePrototype = "Collection $" + _args[0] + "$ has exactly $" + _args[1] + "$ members";
				newRule.Placeholders[_args[0]].Accepts.AddCategory(TemplateCategories.SchemaElement.Collection);

				var argValueBindingExpression = newRule.Placeholders[_args[1]];
				// The count may be given as an integer or as a string, matching the two
				// ExpectedValueType cases that ToExpression handles.
				argValueBindingExpression.Accepts.AddCategory(TemplateCategories.Primitive.Integer.IntegerValue.IntegerDesigner);
				argValueBindingExpression.Accepts.AddCategory(TemplateCategories.Primitive.String.StringValue.StringDesigner);

				ValidateTemplate(newRule);

				return newRule;
			}
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// An incomplete definition produces null rather than an exception.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath) || string.IsNullOrEmpty(sourceDef.ExpectedValue))
				return null;

			var function = new FunctionNode(CustomFunctionName);

			ExpressionNode collectionNode = new FieldNode(sourceDef.TargetElementPath);

			ExpressionNode expectedCountNode;
			switch (sourceDef.ExpectedValueType)
			{
				case ExpectedValueDataType.Integer:
					// Convert.ToInt32 turns "5" into 5 but throws FormatException for text such as
					// "five".
					expectedCountNode = new LiteralInteger(Convert.ToInt32(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.String:
					expectedCountNode = new LiteralString(sourceDef.ExpectedValue);
					break;
				default:
					// Any other expected type, such as Date, throws here.
					throw new ArgumentOutOfRangeException();
			}

			function.Arguments.Add(_args[0], collectionNode);
			function.Arguments.Add(_args[1], expectedCountNode);

			return function;
		}

		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			if (sourceExpression.Arguments.Count != _args.Length)
				throw new RuleException(String.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

			// Arguments are matched by name, not position, so either order is accepted; if a name
			// repeats, the later value overwrites the earlier one.
			for (int i = 0; i < sourceExpression.Arguments.Count; i++)
			{
				string memberName = sourceExpression.Arguments.MemberNames[i];
				if (memberName == _args[0])
				{
					ExpressionNode node = sourceExpression.Arguments[i];
					targetDef.TargetElementPath = node.ToTrimmedString();
				}
				else if (memberName == _args[1])
				{
					ExpressionNode node = sourceExpression.Arguments[i];
					string expectedValue = String.Empty;

					// A literal of another kind, or a node that is neither literal nor unary,
					// leaves expectedValue empty, which the check after the loop then rejects.
					if (node.IsLiteral)
					{
						if (node is LiteralString)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.String;
							expectedValue = ((LiteralString) node).LiteralStringValue;
						}
						else if (node is LiteralInteger)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Integer;
							expectedValue = ((LiteralInteger) node).IntegerValue.ToString();
						}
					}
					else if (node is UnaryOperatorNode)
					{
						UnaryOperatorNode uNode = (UnaryOperatorNode)node;
						expectedValue = uNode.ToTrimmedString();
						// The whole unary expression text is stored, while the type is taken from
						// its operand by the base GetExpectedValueType.
						targetDef.ExpectedValueType = GetExpectedValueType(uNode.Node);
					}

					targetDef.ExpectedValue = expectedValue;
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + memberName + "'");
				}
			}

			// These checks run only after every argument is read, so an empty argument is reported
			// even when the count and the names were valid.
			if (string.IsNullOrEmpty(targetDef.TargetElementPath))
				throw new RuleException("TargetElementPath is needed.");
			if (string.IsNullOrEmpty(targetDef.ExpectedValue))
				throw new RuleException("ExpectedValue is needed.");
		}
	}
}
