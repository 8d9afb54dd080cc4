/*
 * Describes the assertion that a field contains a value, where the value may be typed text or
 * another field. ToExpression builds a two-argument FunctionNode from an AssertionDef.
 * FromExpression parses such a function back and sets ExpectedValueType from the kind of node it
 * finds. ExpressionTemplate offers the matching editor template. ToExpression handles only the
 * String and FieldValue expected types.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
	public class FieldContainsXAssertionInfo : AssertionTypeInfo
	{
		/// <summary>
		/// Enum member name, which FromExpression requires as the function name.
		/// </summary>
		private static readonly string _functionName = AssertionType.FieldContainsX.ToString();
		private static readonly string[] _args = new[] { "name", "value" };

		public FieldContainsXAssertionInfo()
			: base(AssertionType.FieldContainsX)
		{
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// Returns null when the field path or the expected value is empty.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath) || string.IsNullOrEmpty(sourceDef.ExpectedValue))
				return null;

			var function = new FunctionNode(CustomFunctionName);

			var target = new FieldNode(sourceDef.TargetElementPath);
			ExpressionNode expectedValue;
			switch (sourceDef.ExpectedValueType)
			{
				case ExpectedValueDataType.String:
					expectedValue = new LiteralString(sourceDef.ExpectedValue);
					break;
				case ExpectedValueDataType.FieldValue:
					expectedValue = new FieldNode(sourceDef.ExpectedValue);
					break;
				default:
					// Any other expected type, such as Integer, throws.
					throw new ArgumentOutOfRangeException();
			}

			function.Arguments.Add(_args[0], target);
			function.Arguments.Add(_args[1], expectedValue);

			return function;
		}

		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			if (sourceExpression.Arguments.Count != _args.Length)
				throw new RuleException(String.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

			// Arguments are matched by name rather than position, and an unknown name throws.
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

					// The checks run in the order literal, unary, field; a literal that is not a
					// string leaves the expected value empty.
					if (node.IsLiteral)
					{
						if (node is LiteralString)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.String;
							expectedValue = ((LiteralString)node).LiteralStringValue;
						}
					}
					else if (node is UnaryOperatorNode)
					{
						var uNode = (UnaryOperatorNode)node;
						expectedValue = uNode.ToTrimmedString();
						// The type comes from the unary node's operand, while the stored text is
						// the full unary expression.
						targetDef.ExpectedValueType = GetExpectedValueType(uNode.Node);
					}
					else if(node.IsField)
					{
						targetDef.ExpectedValueType = ExpectedValueDataType.FieldValue;
						// The field's path text becomes the expected value, which is the form
						// ToExpression turns back into a FieldNode.
						expectedValue = ((FieldNode) node).BuildNodeExpression();
					}

					targetDef.ExpectedValue = expectedValue;
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + memberName + "'");
				}
			}
		}

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} contains {1}", assertionDef.TargetElementDisplayName, assertionDef.FormattedExpectedValue);
		}

		public override string DisplayName => "Field contains [value]";

		public override bool HasExpectedValue => true;

		internal override string CustomFunctionName => _functionName;

		internal override string[] Args => _args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				var newRule = CreateBaseTemplate();
				newRule.DisplayName = "Field contains value";
				// Gives "Field $name$ contains $value$"; the dollar-delimited names key the
				// placeholders set below.
				newRule.BusinessLanguagePrototype = "Field $" + _args[0] + "$ contains $" + _args[1] + "$";

				newRule.Placeholders[_args[0]].Accepts.AddCategory(TemplateCategories.SchemaElement.Field);
				var argValueBindingExpression = newRule.Placeholders[_args[1]];
				// The value may be text or another field, matching the two cases in ToExpression.
				argValueBindingExpression.Accepts.AddCategory(TemplateCategories.Primitive.String.StringValue.StringDesigner);
				argValueBindingExpression.Accepts.AddCategory(TemplateCategories.SchemaElement.Field);

				ValidateTemplate(newRule);

				return newRule;
			}
		}
	}
}
