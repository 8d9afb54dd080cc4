/*
 * Describes the "notification contains text" regression assertion and converts it between an
 * AssertionDef and a two-argument function expression. ToExpression builds a FunctionNode with a
 * "name" argument from TargetElementPath and a "value" argument from ExpectedValue and its type.
 * FromExpression checks the function name and argument count, then writes those same properties
 * back. ExpressionTemplate builds the editor template from the same argument names in _args, so
 * those names link all three members.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using static IxbeLix.Repository.Templates.TemplateCategories;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression.Assertions
{
	[XmlType(Namespace = "http://schemas.example/XmlSchema/Schema/Regression")]
	public class NotificationContainsXAssertionInfo : AssertionTypeInfo
	{
		/// <summary>
		/// The function name is the enum member's name, so both the node that ToExpression builds
		/// and the name check in FromExpression depend on it.
		/// </summary>
		private static readonly string _functionName = AssertionType.NotificationContainsX.ToString();
		/// <summary>
		/// Index 0 is the notification and index 1 the expected value; the template, ToExpression
		/// and FromExpression all index this array by position.
		/// </summary>
		private static readonly string[] _args = new[] { "name", "value" };

		public NotificationContainsXAssertionInfo()
			: base(AssertionType.NotificationContainsX)
		{

		}

		public override string DisplayName
		{
			get { return "Notification contains text"; }
		}

		public override bool HasExpectedValue
		{
			get { return true; }
		}

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			// For example, TargetElementDisplayName "Order rejected" gives "Order rejected
			// contains text"; string.Concat treats null as empty, which gives " contains text".
			return string.Concat(assertionDef.TargetElementDisplayName, " contains text");
		}

		internal override string CustomFunctionName
		{
			get { return _functionName; }
		}

		internal override string[] Args
		{
			get { return _args; }
		}

		#region Expression Template Information

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				var exp = CreateBaseTemplate();

				exp.DisplayName = DisplayName;

				// With the names in _args this gives "Notification $name$ contains $value$".
				exp.BusinessLanguagePrototype = "Notification $" + _args[0] + "$ contains $" + _args[1] + "$";

				var nameArg = exp.Placeholders[_args[0]];

				// The name slot accepts only notification names, while the value slot accepts
				// string-designer values or schema fields, which are the two kinds that
				// ToExpression turns into nodes.
				nameArg.Accepts.AddCategory(DefName.RuleName.NotificationName);

				var modeArg = exp.Placeholders[_args[1]];

				modeArg.Accepts.AddCategory(Primitive.String.StringValue.StringDesigner);
				modeArg.Accepts.AddCategory(SchemaElement.Field);

				ValidateTemplate(exp);

				return exp;
			}
		}
		#endregion

		#region Expression/Property conversion
		/// <summary>
		/// Returns null until both the notification path and the expected value are set.
		/// </summary>
		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath) || string.IsNullOrEmpty(sourceDef.ExpectedValue)) { return null; }

			var result = new FunctionNode(CustomFunctionName);
			// The notification path is wrapped as a field reference, not as a literal string.
			var notificationName = new FieldNode(sourceDef.TargetElementPath);

			ExpressionNode expr;
			switch (sourceDef.ExpectedValueType)
			{
				case ExpectedValueDataType.String:
					expr = new LiteralString(sourceDef.ExpectedValue);
					break;

				case ExpectedValueDataType.FieldValue:
					expr = new FieldNode(sourceDef.ExpectedValue);
					break;

				default:
					// Any ExpectedValueType other than String or FieldValue throws here without a
					// message.
					throw new ArgumentOutOfRangeException();
			}

			// Argument order is name then value, as in _args, which FromExpression reads back by
			// name.
			result.Arguments.Add(_args[0], notificationName);
			result.Arguments.Add(_args[1], expr);
			return result;
		}

		/// <summary>
		/// Needs exactly two arguments, each named "name" or "value"; any other name throws.
		/// </summary>
		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
			{
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			}

			// Only the total is checked, so two arguments that are both named "name" pass this
			// test, and the later one overwrites the earlier.
			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));
			}

			for (int i = 0; i < sourceExpression.Arguments.Count; i++)
			{
				var argName = sourceExpression.Arguments.MemberNames[i];
				if (argName == _args[0])
				{
					var ruleElementValue = sourceExpression.Arguments[i];
					// The notification name is stored as the trimmed expression text of the
					// argument node.
					targetDef.TargetElementPath = ruleElementValue.ToTrimmedString();
				}
				else if (argName == _args[1])
				{
					var expectedValue = sourceExpression.Arguments[i];
					var expectedText = string.Empty;

					// A literal that is not a LiteralString leaves ExpectedValueType as it was and
					// stores empty text.
					if (expectedValue.IsLiteral)
					{
						var literalString = expectedValue as LiteralString;
						if (literalString != null)
						{
							targetDef.ExpectedValueType = ExpectedValueDataType.String;
							expectedText = literalString.LiteralStringValue;
						}
					}
					else
					{
						// For a unary operator the type comes from the inner node, while the text
						// keeps the whole trimmed expression.
						var unaryOp = expectedValue as UnaryOperatorNode;
						if (unaryOp != null)
						{
							expectedText = unaryOp.ToTrimmedString();
							targetDef.ExpectedValueType = AssertionTypeInfo.GetExpectedValueType(unaryOp.Node);
						}
						else
						{
							if (expectedValue.IsField)
							{
								targetDef.ExpectedValueType = ExpectedValueDataType.FieldValue;
								// A field's text comes from BuildNodeExpression, not from
								// ToTrimmedString.
								expectedText = ((FieldNode)expectedValue).BuildNodeExpression();
							}
						}
					}
					// Any other kind of node reaches this point with empty text and an unchanged
					// ExpectedValueType.
					targetDef.ExpectedValue = expectedText;
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + argName + "'");
				}
			}
		}
		#endregion
	}
}
