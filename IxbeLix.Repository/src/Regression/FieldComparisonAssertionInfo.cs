/*
 * Shared base for assertions that compare one field with an expected value; derived classes supply
 * only the assertion type, the template wording and the display text. The constructor takes the
 * function name from the assertion type and fills RightCategories. The ExpressionTemplate getter
 * reads that list each time it is called, so categories a derived constructor adds later also
 * reach the template. ToExpression turns an AssertionDef into a "name"/"value" FunctionNode,
 * picking a literal node or a field node by ExpectedValueType. FromExpression reverses this and
 * infers ExpectedValueType from the kind of node it finds.
 */
using System;
using System.Collections.Generic;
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
	public abstract class FieldComparisonAssertionInfo : AssertionTypeInfo
	{
		/// <summary>
		/// Index 0 is the compared field and index 1 the expected value; the same names key both
		/// the template placeholders and the function arguments.
		/// </summary>
		private static readonly string[] s_args = { "name", "value" };
		/// <summary>
		/// Categories accepted by the right-hand placeholder. The base constructor adds six, and a
		/// derived constructor body runs after it, so FieldIsEqualToXAssertionInfo ends with seven.
		/// </summary>
		protected List<string> RightCategories = new List<string>();

		protected FieldComparisonAssertionInfo(AssertionType assertionType)
			: base(assertionType)
		{
			// An enum's ToString gives its member name, so for example FieldIsAfterX becomes the
			// function name "FieldIsAfterX", set once for each instance.
			CustomFunctionName = assertionType.ToString();
			RightCategories.Add(TemplateCategories.Primitive.DateTime.DateTimeValue.DateTimeDesigner);
			RightCategories.Add(TemplateCategories.Primitive.Date.DateValue.DateDesigner);
			RightCategories.Add(TemplateCategories.Primitive.Integer.IntegerValue.IntegerDesigner);
			RightCategories.Add(TemplateCategories.Primitive.Decimal.DecimalValue.DecimalDesigner);
			RightCategories.Add(TemplateCategories.Primitive.String.StringValue.StringDesigner);
			RightCategories.Add(TemplateCategories.SchemaElement.Field);
		}

		public override bool HasExpectedValue => true;

		protected abstract string TemplateDisplayName { get; }

		protected abstract string TemplateBusinessLanguagePrototype { get; }

		internal override string CustomFunctionName { get; }

		internal override string[] Args => s_args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				var newRule = CreateBaseTemplate();
				newRule.DisplayName = TemplateDisplayName;
				newRule.BusinessLanguagePrototype = TemplateBusinessLanguagePrototype;

				newRule.Placeholders[s_args[0]].Accepts.AddCategory(TemplateCategories.SchemaElement.Field);
				var rightPlaceholder = newRule.Placeholders[s_args[1]];
				// The value placeholder is offered every category that is in RightCategories at
				// the moment of reading.
				RightCategories.ForEach(category => rightPlaceholder.Accepts.AddCategory(category));

				ValidateTemplate(newRule);
				return newRule;
			}
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// Without a target path or an expected value, no expression is produced and null is
			// returned.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath) || string.IsNullOrEmpty(sourceDef.ExpectedValue))
				return null;

			var function = new FunctionNode(CustomFunctionName);

			var target = new FieldNode(sourceDef.TargetElementPath);

			ExpressionNode expectedValue;
			switch (sourceDef.ExpectedValueType)
			{
				case ExpectedValueDataType.Integer:
					expectedValue = new LiteralInteger(Convert.ToInt32(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.Date:
					// Date and DateTime both parse with Convert.ToDateTime under the current
					// culture; they differ only in the literal node that is built.
					expectedValue = new LiteralDate(Convert.ToDateTime(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.DateTime:
					expectedValue = new LiteralDateTime(Convert.ToDateTime(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.Decimal:
					expectedValue = new LiteralDecimal(Convert.ToDecimal(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.Boolean:
					expectedValue = new LiteralBoolean(Convert.ToBoolean(sourceDef.ExpectedValue));
					break;
				case ExpectedValueDataType.String:
					expectedValue = new LiteralString(sourceDef.ExpectedValue);
					break;
				case ExpectedValueDataType.FieldValue:
					// For FieldValue the expected value is itself a field path, so two fields are
					// compared.
					expectedValue = new FieldNode(sourceDef.ExpectedValue);
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}

			function.Arguments.Add(s_args[0], target);
			function.Arguments.Add(s_args[1], expectedValue);
			return function;
		}

		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			if (sourceExpression.Arguments.Count != s_args.Length)
				throw new RuleException(String.Format("Incorrect number of arguments; expected {0} but got {1}", s_args.Length, sourceExpression.Arguments.Count));

			// Arguments are matched by name, so either order is accepted; an unknown name throws.
			for (int i = 0; i < sourceExpression.Arguments.Count; i++)
			{
				string memberName = sourceExpression.Arguments.MemberNames[i];
				ExpressionNode node = sourceExpression.Arguments[i];
				if (memberName == s_args[0])
				{
					targetDef.TargetElementPath = node.ToTrimmedString();
				}
				else if (memberName == s_args[1])
				{
					ExpressionNode inputNode = sourceExpression.Arguments[i];
					string inputExpression = string.Empty;

					// The kind of node decides ExpectedValueType, mirroring the switch in
					// ToExpression; a literal of an unlisted kind, or any other node type, leaves
					// the value as an empty string.
					if (inputNode.IsLiteral)
					{
						if (inputNode is LiteralString)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.String;
							inputExpression = ((LiteralString)inputNode).LiteralStringValue;
						}
						else if (inputNode is LiteralInteger)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Integer;
							inputExpression = ((LiteralInteger)inputNode).IntegerValue.ToString();
						}
						else if (inputNode is LiteralDateTime)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.DateTime;
							// Date text comes from CurrentCultureDateString and DateTime text from
							// ToString under the current culture, and ToExpression parses both
							// back with Convert.ToDateTime.
							inputExpression = ((LiteralDateTime)inputNode).DateTimeValue.ToString();
						}
						else if (inputNode is LiteralDate)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Date;
							inputExpression = ((LiteralDate)inputNode).CurrentCultureDateString;
						}
						else if (inputNode is LiteralDecimal)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Decimal;
							inputExpression = ((LiteralDecimal)inputNode).DecimalValue.ToString();
						}
						else if (inputNode is LiteralBoolean)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Boolean;
							inputExpression = ((LiteralBoolean)inputNode).BooleanValue.ToString();
						}
					}
					else if (inputNode.IsField)
					{
						targetDef.ExpectedValueType = ExpectedValueDataType.FieldValue;
						// BuildNodeExpression gives the field path text that ToExpression later
						// turns back into a FieldNode.
						inputExpression = ((FieldNode)inputNode).BuildNodeExpression();
					}
					else if (inputNode is UnaryOperatorNode)
					{
						var uNode = (UnaryOperatorNode)inputNode;
						inputExpression = uNode.ToTrimmedString();
						// The whole unary expression text is stored, and its type comes from the
						// operand.
						targetDef.ExpectedValueType = GetExpectedValueType(uNode.Node);
					}

					targetDef.ExpectedValue = inputExpression;
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + memberName + "'");
				}
			}
		}
	}
}
