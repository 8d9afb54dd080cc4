using System;
using System.Xml.Serialization;
using System.Text;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.RuleElements
{
	/// <summary>
	/// A rule element that activates a category.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ActivateCategoryActionDef : RuleActionDef
	{
		string _targetCategory;

		/// <summary>
		/// Parameterless constructor
		/// </summary>
		public ActivateCategoryActionDef()
		{
		}

		/// <summary>
		/// Construct a rule action to activate a category.
		/// </summary>
		/// <param name="name">Name of this rule action</param>
		public ActivateCategoryActionDef(string name)
			: base(name)
		{
		}

		/// <summary>
		/// Construct a rule action to activate a category.
		/// </summary>
		/// <param name="name">Name of this rule</param>
		/// <param name="targetCategoryName">Name of target category</param>
		public ActivateCategoryActionDef(string name, string targetCategoryName)
			: base(name)
		{
			_targetCategory = targetCategoryName;
		}

		/// <summary>
		/// Gets the rule action type from the RuleActionType enumeration.<br/>
		/// For an ActivateCategoryActionDef, this is RuleActionType.ActivateCategory.
		/// </summary>
		[XmlAttribute]
		public override RuleActionType RuleActionType
		{
			get { return RuleActionType.ActivateCategory; }
		}

		/// <summary>
		/// Gets a value that indicates if this rule action is allowed to exist in the current parent context.<br/>
		/// If the ruleset of the rule is optimized, only simple property assignment actions are allowed. 
		/// </summary>
		[XmlIgnore]
		public override bool IsAllowedInParentContext
		{
			// Not allowed in optimized or equivalently restricted rule sets; with no parent rule
			// set it is allowed.
			get { return (ThisRuleSet == null) || !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet; }
		}

		[XmlIgnore]
		public override string AuthoringElementTypeName
		{
			get { return Strings.Activate_Rule_Sets_by_Category; }
		}

		/// <summary>
		/// Base authoring context description (e.g. compared to that used for rulesets). 
		/// Gets the basic description for an element that would appear in authoring projections.
		/// </summary>
		[XmlIgnore]
		public override string AuthoringContextName
		{
			get 
			{
                // A blank or all-whitespace target shows the bracketed type name instead of an
                // empty label.
                if (Target.Trim() == string.Empty)
                {
                    return "<" + Strings.Activate_Rule_Sets_by_Category + ">";
                }
                else
                {
                    return Strings.Activate_Rule_Sets_by_Category + " " + Target;
                }
			}
		}

		/// <summary>
		/// Gets or sets value of target category
		/// </summary>
		[ModelProperty]
		public string Target
		{
			get
			{
				// Fill in blank (maybe better to error)
				if (_targetCategory == null)
				{
					_targetCategory = string.Empty;
				}

				return _targetCategory;
			}
			set
			{
				_targetCategory = value;
				// The tree name is raised as well because the displayed label includes the target.
				OnPropertyChanged("Target");
				OnPropertyChanged("AuthoringElementTreeName");
			}
		}

		/// <summary>
		/// Validate a single property's value.
		/// </summary>
		/// <param name="name">Name of the property</param>
		protected override string ValidateProperty(string name)
		{
			// Default return string
			string message = null;

			if (name == "Target")
			{
                // Must have valid target value
                if (string.IsNullOrEmpty(this.Target))
                {
                    message = "Target category is required.";
                }
			}
			else
			{
				// Get default message(s)
				message = base.ValidateProperty(name);
			}

			// Return message(s)
			return message;
		}

		/// <summary>
		/// Finds the modified differences between this execute step and another.
		/// </summary>
		/// <param name="editedDef">Instance of execute step to compare against</param>
		/// <param name="messages">Messages</param>
		protected override bool FindModifiedDifferences(
			RuleRepositoryDefBase editedDef,
			IxbeLix.Repository.Differences.RuleRepositoryDifferenceMessageCollection messages)
		{
			// Status
			bool isDifferent = false;

			// Get slim starting point
			ActivateCategoryActionDef otherStep = (ActivateCategoryActionDef)editedDef;

			// Step Start Field Differences
			if (this.Target != otherStep.Target)
			{
				// Targets are compared by exact, case-sensitive string equality.
				isDifferent = true;
				AddStandardChangeMessage(messages, "target category", this.Target, otherStep.Target);
			}

			// Return modified
			return isDifferent;
		}

		internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
		{
			if (e.RefactorType == RuleRefactorType.PruneSyntax)
			{
				// Pruning clears the target rather than rewriting it.
				Target = string.Empty;
			}
			else
			{
				// Build the expression 
				Expression expression = new Expression(Target, false);

				// The target is parsed as an expression and is written back only if the refactor
				// changed it, rebuilt with the culture state from the event.
				if (TryChangeExpression(expression, e))
				{
					// Build out new expression
					StringBuilder expressionBuilder = new StringBuilder(100);
					expression.RootNode.BuildNodeExpression(ref expressionBuilder, ref e.CultureState);
					Target = expressionBuilder.ToString();
				}
			}

			// Propagate to me
			foreach (RuleElementVersion version in this.Versions)
			{
                version.HandleRuleRefactor(e);
			}
		}

		internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
		{
			// This check may not be applicable for all derived types.
			if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None)
			{
				error = null;
				return true;
			}

			// The not supported error message includes the platform value and is tailored to this specific derived type.
			error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(this.Name, PlatformValidation.JavaScript.ToString());
			return false;
		}
	}
}
