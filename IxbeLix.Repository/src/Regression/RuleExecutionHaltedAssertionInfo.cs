/*
 * Asserts that rule execution halted. This assertion names no target and carries no expected
 * value. ToExpression always produces a call with no arguments. FromExpression accepts only a call
 * with this function name and zero arguments, and it clears the definition's target path.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Serialization.XmlSerializerApi;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression
{
	[XmlType(Namespace = XmlNamespaceSettings.RegressionSchemaNS)]
	public class RuleExecutionHaltedAssertionInfo : AssertionInfoWithNoExpectedValueBase
	{
		private static readonly string _functionName = AssertionType.RuleExecutionHalted.ToString();
		/// <summary>
		/// Empty because the function takes no arguments, so no placeholder categories are added to
		/// the template.
		/// </summary>
		private static readonly string[] _args = new string[]
		{
		};

		/// <summary>
		/// Creates a RuleExecutionHaltedAssertionInfo.
		/// </summary>
		public RuleExecutionHaltedAssertionInfo()
			: base(AssertionType.RuleExecutionHalted)
		{ }

		/// <summary>
		/// Returns true if the assertion Type has a target value.
		/// </summary>
		public override bool HasTargetValue => false;

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string DisplayName => "Rule execution halted";

		/// <summary>
		/// Gets the display text for the assertion Type.
		/// </summary>
		/// <param name="assertionDef">The AssertionDef</param>
		/// <returns>Display text</returns>
		public override string GetDisplayText(AssertionDef assertionDef)
		{
			return string.Format("Rule execution halted", assertionDef.TargetElementDisplayName);
		}

		/// <summary>
		/// The function name is the enum member's text, RuleExecutionHalted.
		/// </summary>
		internal override string CustomFunctionName => _functionName;
		internal override string[] Args => _args;

		/// <summary>
		/// An ExpressionTemplateDef representing this Assertion as an expression
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				ExpressionTemplateDef template = CreateBaseTemplate();
				template.DisplayName = "Rule execution halted";
				// The prototype is fixed text with no $-delimited placeholder.
				template.BusinessLanguagePrototype = string.Format("Rule execution halted");
				ValidateTemplate(template);
				return template;
			}
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// No target check is made here; unlike the named assertions, this one never returns
			// null.
			FunctionNode functionNode = new FunctionNode(CustomFunctionName);

			return functionNode;
		}
		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
			{
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			}

			// Any argument at all is an error, since the expected count is zero.
			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException("Incorrect number of arguments; expected " + _args.Length + " but got " + sourceExpression.Arguments.Count);
			}

			// The path is cleared because this assertion has no target to point at.
			targetDef.TargetElementPath = string.Empty;
		}
	}
}
