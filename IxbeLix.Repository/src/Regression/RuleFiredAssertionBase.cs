/*
 * Shared implementation for the rule-fired and rule-not-fired assertions, which differ only in the
 * flag passed to the constructor. The flag picks the AssertionType, which becomes the function
 * name, and also the wording used in the display text and the template. ToExpression and
 * FromExpression then handle one argument, name, which holds the rule's path.
 */
using System.ComponentModel;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Vocabulary;

namespace IxbeLix.Repository.Regression
{
	public abstract class RuleFiredAssertionBase : AssertionInfoWithNoExpectedValueBase
	{
		private readonly string _functionName;
		private readonly string _firedText;
		/// <summary>
		/// Static, so both derived assertions share the same single argument name.
		/// </summary>
		private static readonly string[] _args = new string[]
		{
			"name"
		};
		protected RuleFiredAssertionBase(bool isFired) : base(isFired ? AssertionType.RuleFired : AssertionType.RuleNotFired)
		{
			_firedText = isFired ? "fired" : "did not fire";
			// This reads the type after the base constructor has stored it, so e.g. false gives
			// the function name RuleNotFired.
			_functionName = this.AssertionType.ToString();
		}

		public override string GetDisplayText(AssertionDef assertionDef)
		{
			// E.g. a rule shown as Approve with false reads "Approve did not fire".
			return assertionDef.TargetElementDisplayName + " " + _firedText;
		}

		public override string DisplayName => "Rule " + _firedText;

		internal override string CustomFunctionName => _functionName;

		internal override string[] Args => _args;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override ExpressionTemplateDef ExpressionTemplate
		{
			get
			{
				ExpressionTemplateDef template = CreateBaseTemplate();
				template.DisplayName = "Rule " + _firedText;
				// E.g. with false: "Rule $name$ did not fire"; the placeholder takes rule names.
				template.BusinessLanguagePrototype = "Rule $" + _args[0] + "$ " + _firedText;
				template.Placeholders[_args[0]].Accepts.AddCategory(TemplateCategories.DefName.RuleName);
				ValidateTemplate(template);
				return template;
			}
		}
		internal override FunctionNode ToExpression(AssertionDef sourceDef)
		{
			// Without a target path no expression is built, and null is returned.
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

			if (sourceExpression.Arguments.Count != _args.Length)
			{
				throw new RuleException(string.Format("Incorrect number of arguments; expected {0} but got {1}", _args.Length, sourceExpression.Arguments.Count));
			}

			// Any argument not called name throws; the count check above already limits the call
			// to one argument.
			for (int index = 0; index < sourceExpression.Arguments.Count; index++)
			{
				string argName = sourceExpression.Arguments.MemberNames[index];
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
