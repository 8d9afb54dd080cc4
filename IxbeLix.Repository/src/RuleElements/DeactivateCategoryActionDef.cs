using System;
using System.Xml.Serialization;
using System.Text;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements {
	/// <summary>
	/// Action that deactivates the rule sets of a category.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DeactivateCategoryActionDef : RuleActionDef {
		#region Construct

		/// <summary>
		/// Construct the DeactivateCategoryActionDef.
		/// </summary>
		public DeactivateCategoryActionDef() {
		}
		#endregion
		#region Construct with name & parent
		#pragma warning disable RE0028
		/// <summary>
		/// Construct with a name.  
		/// </summary>
		/// <param name="name"></param>
		public DeactivateCategoryActionDef(string name) : base(name) {
		}
		#pragma warning restore RE0028
		/// <summary>
		/// Construct with name & target.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="targetCategoryName"></param>
		public DeactivateCategoryActionDef(string name,string targetCategoryName) : base(name) {
			// Writes the field directly, so no change notification is raised during construction.
			_targetCategory = targetCategoryName;
		}
        #endregion
        #region RuleActionType

        /// <summary>
        /// Action type is DeactivateCategory.
        /// </summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType {
            get { return RuleActionType.DeactivateCategory; }
        }
        #endregion
        #region IsAllowedInParentContext

        /// <summary>
        /// Allow drag and drop, cut and paste.
        /// </summary>
        [XmlIgnore]
        public override bool IsAllowedInParentContext {
            get {
                if (this.ThisRuleSet == null) { return true; }
                // Without an owning rule set the action is always allowed; otherwise it is barred
                // only from optimized rule sets.
                return !this.ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
            }
        }
        #endregion

        #region AuthoringElementTypeName
        /// <summary>
        /// Name to show in Trace.
        /// </summary>
        [XmlIgnore]
        public override string AuthoringElementTypeName {
			get	{
				return Strings.Deactivate_Rule_Sets_by_Category;
				}
			}
		#endregion
		#region AuthoringContextName
		/// <summary>
		/// Name to show in the dialog.
		/// </summary>
        [XmlIgnore]
        public override string AuthoringContextName
        {
			get	{

				// Target never returns null, so Trim is safe here; a whitespace-only target still
				// shows the placeholder.
				if (this.Target.Trim() == string.Empty) {
                    return "<" + Strings.Deactivate_Rule_Sets_by_Category + ">";
					}
				else {
					return Strings.Deactivate_Rule_Sets_by_Category + " " + this.Target;
					}
				}
			}
		#endregion
		#region Target

		/// <summary>
		/// Sets/returns the name of the category to deactivate.
		/// </summary>
		[ModelProperty()]
		public string Target {
			get {
				// A null backing field becomes an empty string on first read, so callers never see
				// null.
				if (_targetCategory == null) {
					_targetCategory = string.Empty;
				}
				return _targetCategory;
				}
			set {
				// The setter notifies on every assignment, even when the value is unchanged, and
				// also refreshes the tree name shown for this element.
				_targetCategory = value;
				OnPropertyChanged("Target");
				OnPropertyChanged("AuthoringElementTreeName");
			}
		}
		private string _targetCategory;
		#endregion

		#region ValidateProperty

		/// <summary>
		/// Validate this object's properties.
		/// </summary>
		/// <param name="name"></param>
		/// <returns></returns>
		protected override string ValidateProperty(string name) {

			string msg = null;

			// Target...
			if (name == "Target") {
				// Only an empty target is rejected here; a whitespace-only target passes this
				// check.
				if (string.IsNullOrEmpty(this.Target)) {
					msg = "Target category is required.";
				}
			}
			else {
				// just call the base implementation
				msg = base.ValidateProperty(name);
			}

			return msg;
		}
		#endregion

		#region FindModifiedDifferences

		/// <summary>
		/// Returns true if there are any changes; false otherwise.
		/// </summary>
		/// <param name="editedDef"></param>
		/// <param name="messages"></param>
		/// <returns></returns>
		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef,IxbeLix.Repository.Differences.RuleRepositoryDifferenceMessageCollection messages) {

			bool bHasDifferences = false;

			DeactivateCategoryActionDef editedRSDeactivationActionDef = (DeactivateCategoryActionDef)editedDef;

			if (this.Target != editedRSDeactivationActionDef.Target) {
				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "target category",
					this.Target, editedRSDeactivationActionDef.Target);
			}

			return bHasDifferences;

		}
		#endregion
		#region HandleRuleRefactor

		/// <summary>
		/// Refactoring method that fixes up the references we have.
		/// </summary>
		/// <param name="e"></param>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e) {

			// these tuples are simply strings.  if they are return
			// types of a field they could reference a changed field.

			if (e.RefactorType == RuleRefactorType.PruneSyntax) {
				// Pruning clears the target rather than rewriting it, then still falls through to
				// the version loop below.
				this.Target = string.Empty;		}
			else {
				// The target is parsed as an expression so a rename of a referenced field can be
				// applied; it is rebuilt and stored only when TryChangeExpression reports a
				// change, leaving the text untouched otherwise.
				Expressions.Expression expr = new IxbeLix.Repository.Expressions.Expression(this.Target,false);
				if (this.TryChangeExpression(expr,e)) {
					System.Text.StringBuilder expressionBuilder
						= new System.Text.StringBuilder(100);
					expr.RootNode.BuildNodeExpression(ref expressionBuilder,ref e.CultureState);
					this.Target = expressionBuilder.ToString();
				}
			}

            foreach (RuleElementVersion version in this.Versions)
                version.HandleRuleRefactor(e);
		}
		#endregion
        #region SupportsPlatform
        /// <summary>
        /// If the specified runtime platform does not support certain aspects of this rule element, this method identifies those unsupported rule elements.
        /// </summary>
        /// <param name="platform">The target platform.</param>
        /// <param name="error">The build error message that is returned if the element is not supported for the target platform.</param>
        /// <returns>True if the platform supports the element, false if it does not.</returns>
        internal override bool SupportsPlatform(IxbeLix.Repository.Platforms.PlatformValidation platform, out BuildErrorMessage error) {

            if (platform == PlatformValidation.IxbeLix || platform == PlatformValidation.None) {
                error = null;
                return true;
            }

            error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(this.Name, PlatformValidation.JavaScript.ToString());
            return false;
        }
        #endregion
    }
}
