/*
 * Describes an assertion that checks whether any notification contains a given text, and converts
 * it between an assertion definition and a function expression. ToExpression builds a function
 * node named after the assertion type, with one argument that holds either a literal string or a
 * field reference, depending on the expected value type. FromExpression reverses this: it checks
 * the function name and the argument count, then writes the expected value and its type back into
 * the definition. The expression template gives the designer the same single placeholder, which
 * accepts strings and schema fields.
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
	public class AnyNotificationContainsXAssertionInfo : AssertionTypeInfo
	{
		private static readonly string _functionName = AssertionType.AnyNotificationContainsX.ToString();
		/// <summary>
		/// This one argument name serves as the template placeholder key and the function argument
		/// name, and it is the only name FromExpression accepts.
		/// </summary>
		private static readonly string[] _args = new[] { "value" };

		public AnyNotificationContainsXAssertionInfo()
			: base(AssertionType.AnyNotificationContainsX)
		{

		}

		public override string DisplayName
		{
			get { return "Any notification contains text"; }
		}

		public override bool HasTargetValue
		{
			get { return false; }
		}

		public override bool HasExpectedValue
		{
			get { return true; }
		}

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return "Any notification contains text";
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

				// With the argument name filled in, the prototype reads "Any notification contains
				// $value$".
				exp.BusinessLanguagePrototype = "Any notification contains $" + _args[0] + "$";

				var nameArg = exp.Placeholders[_args[0]];

				nameArg.Accepts.AddCategory(Primitive.String.StringValue.StringDesigner);
				nameArg.Accepts.AddCategory(SchemaElement.Field);

				// Validation runs after both categories are added, so it sees the finished
				// placeholder.
				ValidateTemplate(exp);

				return exp;
			}
		}
		#endregion

		#region Expression/Property conversion
		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
            // A null or empty expected value yields no expression at all, so callers get null
            // rather than a function with an empty argument.
            if (string.IsNullOrEmpty(sourceDef.ExpectedValue))
            {
                return null;
            }

            var result = new FunctionNode(CustomFunctionName);
			ExpressionNode expr;
            switch (sourceDef.ExpectedValueType)
			{
				case ExpectedValueDataType.String:
                    expr = new LiteralString(sourceDef.ExpectedValue);
					break;

				case ExpectedValueDataType.FieldValue:
                    expr = new FieldNode(sourceDef.ExpectedValue);
					break;

				// Only string and field expected values can be turned into an expression; any
				// other type throws.
				default:
					throw new ArgumentOutOfRangeException();
			}

			result.Arguments.Add(_args[0], expr);
			return result;
		}

		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
			{
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			}

			// Exactly one argument is required; zero or two arguments throw before targetDef is
			// changed.
			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));
			}

			for (int i = 0; i < sourceExpression.Arguments.Count; i++)
			{
				var argName = sourceExpression.Arguments.MemberNames[i];
				if (argName == _args[0])
				{
					var expectedValue = sourceExpression.Arguments[i];
					var expectedText = string.Empty;

					// A literal that is not a LiteralString leaves expectedText empty and leaves
					// the expected value type as it was.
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
						// A unary operator is kept as its trimmed text, and its type is worked out
						// from the node it wraps.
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
								expectedText = ((FieldNode)expectedValue).BuildNodeExpression();
							}
						}
					}
					// The expected value is always overwritten, with an empty string when no
					// branch above matched.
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
