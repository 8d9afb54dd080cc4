/*
 * Describes the one-argument assertion that a field equals the current date. ToExpression wraps
 * the target path in a FieldNode under the single argument "name". FromExpression checks the
 * function name and argument count, then reads that argument back into TargetElementPath.
 * ExpressionTemplate offers a template with one field placeholder. No expected value is stored or
 * parsed, and no date appears in the expression.
 */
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
	public class FieldIsEqualToCurrentDateAssertionInfo : AssertionInfoWithNoExpectedValueBase
	{
		private static readonly string _functionName = AssertionType.FieldIsEqualToCurrentDate.ToString();
		/// <summary>
		/// There is a single argument, so FromExpression accepts exactly one.
		/// </summary>
		private static readonly string[] _args = { "name" };

		public FieldIsEqualToCurrentDateAssertionInfo()
			: base(AssertionType.FieldIsEqualToCurrentDate)
		{
		}

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("{0} is equal to the current date", assertionDef.TargetElementDisplayName);

		}

		public override string DisplayName => "Is equal to the current date";

		internal override string CustomFunctionName => _functionName;

		internal override string[] Args => _args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				var newRule = CreateBaseTemplate();
				newRule.DisplayName = "Field is equal to the current date";
				// Gives "Field $name$ is equal to the current date"; "name" keys the placeholder
				// below.
				newRule.BusinessLanguagePrototype = "Field $" + _args[0] + "$ is equal to the current date";

				newRule.Placeholders[_args[0]].Accepts.AddCategory(TemplateCategories.SchemaElement.Field);

				ValidateTemplate(newRule);

				return newRule;
			}
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// Only the target path is required; when it is empty, null is returned.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
				return null;

			var function = new FunctionNode(CustomFunctionName);

			var target = new FieldNode(sourceDef.TargetElementPath);

			function.Arguments.Add(_args[0], target);

			return function;
		}

		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			// Any count other than one throws before names are looked at.
			if (sourceExpression.Arguments.Count != _args.Length)
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));

			for (int i = 0; i < sourceExpression.Arguments.Count; i++)
			{
				string memberName = sourceExpression.Arguments.MemberNames[i];
				// "name" is the only accepted argument name; any other throws RuleException.
				if (memberName == _args[0])
				{
					ExpressionNode node = sourceExpression.Arguments[i];
					targetDef.TargetElementPath = node.ToTrimmedString();
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + memberName + "'");
				}
			}
		}

	}
}
