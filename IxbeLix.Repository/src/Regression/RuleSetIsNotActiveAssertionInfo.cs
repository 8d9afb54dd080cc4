/*
 * Asserts that a named ruleset is not active, mirroring the is-active ruleset assertion with the
 * opposite wording. Conversion runs between an AssertionDef and a function call whose single
 * argument, name, carries the ruleset path. ToExpression returns null when no path is set.
 * FromExpression validates the function name, the argument count and the argument name, throwing a
 * RuleException on any mismatch. Auto and explicit rulesets can both fill the template
 * placeholder.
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
	public class RuleSetIsNotActiveAssertionInfo : AssertionInfoWithNoExpectedValueBase
	{
		private static readonly string _functionName = AssertionType.RuleSetIsNotActive.ToString();
		/// <summary>
		/// Only argument key; it names both the call argument and the template placeholder.
		/// </summary>
		private static readonly string[] _args = new string[]
		{
			"name"
		};

		/// <summary>
		/// Creates a RuleSetIsNotActiveAssertionInfo.
		/// </summary>
		public RuleSetIsNotActiveAssertionInfo()
			: base(AssertionType.RuleSetIsNotActive)
		{ }

		/// <summary>
		/// Gets the display text for the assertion type.
		/// </summary>
		/// <param name="assertionDef">The AssertionDef</param>
		/// <returns>Display text</returns>
		public override string GetDisplayText(AssertionDef assertionDef)
		{
			// E.g. a ruleset shown as Pricing reads "Pricing is not active".
			return assertionDef.TargetElementDisplayName + " is not active";
		}

		/// <summary>
		/// Gets the display name.
		/// </summary>
		public override string DisplayName => "Is not active";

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
				template.DisplayName = "Ruleset is not active";
				// Yields "Ruleset $name$ is not active".
				template.BusinessLanguagePrototype = "Ruleset $" + _args[0] + "$ is not active";
				// A single placeholder gets both ruleset categories, so either kind can fill it.
				TemplatePlaceholderDef placeholderDef = template.Placeholders[_args[0]];
				placeholderDef.Accepts.AddCategory(TemplateCategories.RuleSet.Auto);
				placeholderDef.Accepts.AddCategory(TemplateCategories.RuleSet.Explicit);
				ValidateTemplate(template);
				return template;
			}
		}

		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// No path means no call to build, so null is returned.
			if (string.IsNullOrEmpty(sourceDef.TargetElementPath))
			{
				return null;
			}

			FunctionNode functionNode = new FunctionNode(CustomFunctionName);
			ExpressionNode targetExpression = new FieldNode(sourceDef.TargetElementPath);

			functionNode.Arguments.Add(_args[0], targetExpression);
			return functionNode;
		}
		internal override void FromExpression(FunctionNode sourceExpression, AssertionDef targetDef)
		{
			if (sourceExpression.Name != CustomFunctionName)
			{
				throw new RuleException("Invalid source expression; expected function named '" + CustomFunctionName + "' but encountered '" + sourceExpression.Name + "'");
			}

			// Anything but exactly one argument throws before the definition changes.
			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));
			}

			for (int index = 0; index < sourceExpression.Arguments.Count; index++)
			{
				string argName = sourceExpression.Arguments.MemberNames[index];
				// The argument is located by name; its trimmed text becomes the target path.
				if (argName == _args[0])
				{
					ExpressionNode argNode = sourceExpression.Arguments[index];
					targetDef.TargetElementPath = argNode.ToTrimmedString();
				}
				else
				{
					throw new RuleException("Unexpected argument named '" + argName + "'");
				}
			}
		}
	}
}
