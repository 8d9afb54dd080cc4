/*
 * Asserts that a named notification fired an exact number of times, and converts that assertion
 * between an AssertionDef and a two-argument function expression. ToExpression builds a call from
 * a field for the name and an integer literal for the count. FromExpression reads such a call
 * back, setting the target path, the expected value and its type. ExpressionTemplate supplies the
 * business-language pattern and the categories each placeholder accepts.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Serialization.XmlSerializerApi;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public class NotificationFiredXTimesAssertionInfo : AssertionTypeInfo
	{
		private static readonly string _functionName = AssertionType.NotificationFiredXTimes.ToString();
		/// <summary>
		/// Argument names in order: the notification field, then the expected count. They key both
		/// the function arguments and the template placeholders.
		/// </summary>
		private static readonly string[] _args = new string[]
		{
			"name",
			"value"
		};

		public NotificationFiredXTimesAssertionInfo()
			: base(AssertionType.NotificationFiredXTimes)
		{ }

		public override bool HasExpectedValue => true;

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			// E.g. a target shown as Overdue with expected value 3 reads "Overdue fired exactly 3
			// times".
			return assertionDef.TargetElementDisplayName + " fired exactly " + assertionDef.FormattedExpectedValue + " times";
		}

		public override string DisplayName => "Notification fired [#] of times";

		internal override string CustomFunctionName => _functionName;

		internal override string[] Args => _args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				ExpressionTemplateDef template = CreateBaseTemplate();
				template.DisplayName = "Notification fired value times";
				// Yields "Notification $name$ fired exactly $value$ times".
				template.BusinessLanguagePrototype = "Notification $" + _args[0] + "$ fired exactly $" + _args[1] + "$ times";
				template.Placeholders[_args[0]].Accepts.AddCategory(TemplateCategories.DefName.RuleName.NotificationName);
				template.Placeholders[_args[1]].Accepts.AddCategory(TemplateCategories.Primitive.Integer.IntegerValue.IntegerDesigner);
				ValidateTemplate(template);
				return template;
			}
		}
		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// If either piece is missing, no complete call can be formed, so null is returned
			// instead of a partial one.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath) || string.IsNullOrEmpty(sourceDef.ExpectedValue))
			{
				return null;
			}

			FunctionNode functionNode = new FunctionNode(CustomFunctionName);
			ExpressionNode targetExpression = new FieldNode(sourceDef.TargetElementPath);
			ExpressionNode expectedExpression = null;

			if (sourceDef.ExpectedValueType == ExpectedValueDataType.Integer)
			{
				// Convert.ToInt32 throws on text that is not a whole number or lies outside the
				// int range; e.g. "3" becomes LiteralInteger(3).
				expectedExpression = new LiteralInteger(System.Convert.ToInt32(sourceDef.ExpectedValue));
			}
			else
			{
				// Any expected-value type other than Integer is rejected here.
				throw new System.ArgumentOutOfRangeException();
			}
			functionNode.Arguments.Add(_args[0], targetExpression);
			functionNode.Arguments.Add(_args[1], expectedExpression);
			return functionNode;
		}
		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
			{
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			}

			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));
			}

			// Arguments are matched by name, not by position. Because the count is fixed at two, a
			// repeated name leaves the other field untouched.
			for (int index = 0; index < sourceExpression.Arguments.Count; index++)
			{
				string argName = sourceExpression.Arguments.MemberNames[index];
				if (argName == _args[0])
				{
					ExpressionNode argNode = sourceExpression.Arguments[index];
					targetDef.TargetElementPath = argNode.ToTrimmedString();
				}
				else if (argName == _args[1])
				{
					ExpressionNode argNode = sourceExpression.Arguments[index];
					string expectedValue = string.Empty;

					if (argNode.IsLiteral)
					{
						// A literal of any other kind leaves expectedValue empty and the stored
						// type unchanged.
						if (argNode is LiteralInteger literalInteger)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.Integer;
							expectedValue = literalInteger.IntegerValue.ToString();
						}
					}
					else if (argNode is UnaryOperatorNode unaryNode)
					{
						// For a unary operator node, the whole node's text is kept, while the type
						// is taken from its operand alone.
						expectedValue = unaryNode.ToTrimmedString();
						targetDef.ExpectedValueType = GetExpectedValueType(unaryNode.Node);
					}

					targetDef.ExpectedValue = expectedValue;
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + argName + "'");
				}
			}
		}
	}
}
