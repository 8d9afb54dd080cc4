using System;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;

namespace IxbeLix.Repository.RuleElements {
	/// <summary>
	/// Action that deactivates a rule set.
	/// </summary>
	[Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DeactivateRuleSetActionDef : RuleActionDef {
        #region Construct

        /// <summary>
		/// Construct the DeactivateRuleSetActionDef.
		/// </summary>
		public DeactivateRuleSetActionDef()	{
		}
		#endregion
		#region Construct with name
		#pragma warning disable RE0028
		/// <summary>
		/// Construct with a name.  
		/// </summary>
		/// <param name="name"></param>
		public DeactivateRuleSetActionDef(string name) : base(name) {
		}
		#pragma warning restore RE0028
		/// <summary>
		/// Construct with a name & target.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="targetRuleSetName"></param>
		public DeactivateRuleSetActionDef(string name,string targetRuleSetName) : base(name) {
			_targetRuleSet = targetRuleSetName;
		}
        #endregion
        #region RuleActionType

        /// <summary>
        /// Action type is DeactivateRuleSet.
        /// </summary>
        public override RuleActionType RuleActionType {
            get { return RuleActionType.DeactivateRuleSet; }
        }
        #endregion
        #region IsAllowedInParentContext

        /// <summary>
        /// Allow drag and drop, cut and paste.
        /// </summary>
        [XmlIgnore]
        public override bool IsAllowedInParentContext {
            get {
                // Unlike CopyEntity there is no sequential-parent rule; only an optimized rule set
                // rejects this action.
                if (this.ThisRuleSet == null) { return true; }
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
				return Strings.Deactivate_Rule_Set;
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
			get
            {
				if (this.Target.Trim() == string.Empty) {
                    return "<" + Strings.Deactivate_Rule_Set + ">";
					}
				else {
					return Strings.Deactivate_Rule_Set + " " + this.Target;
					}
				}
			}
		#endregion
		#region Target

		/// <summary>
		/// Sets/returns the name of the rule set to deactivate.
		/// </summary>
		[ModelProperty()]
		public string Target {
			get {
				// Lazily replaces null with an empty string, so Target is never null when read.
				if (_targetRuleSet == null) {
					_targetRuleSet = string.Empty;
				}
				return _targetRuleSet;
				}
			set {
				_targetRuleSet = value;
				OnPropertyChanged("Target");
                OnPropertyChanged("AuthoringElementTreeName");
			}
		}
		private string _targetRuleSet;
        #endregion
        #region ActivationType

        /// <summary>
		/// Sets/Returns the ActivationType.
		/// </summary>
		[ModelProperty()]
		public RuleSetActivationType ActivationType {
			get {
				return _activationType;
			}
			set {
				// Notifies only on an actual change, unlike Target, which notifies on every set.
				if (value != _activationType) {
					_activationType = value;
					this.OnPropertyChanged("ActivationType");
				}
			}
		}
		private RuleSetActivationType _activationType;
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
				if (string.IsNullOrEmpty(this.Target)) {
					msg = "Target rule set is required.";
				}
			}
			else {
				// just call the base implementation
				msg = base.ValidateProperty(name);
			}

			return msg;
		}
		#endregion

		#region GetPossibleRuleSets

		/// <summary>
		/// Returns the valid RuleSets that may be targeted.
		/// </summary>
		public RuleSetDef[] GetPossibleRuleSets() {
            // Delegates to the activate action so both actions offer the same list of candidate
            // rule sets.
            return ActivateRuleSetActionDef.GetPossibleRuleSets(this.ThisRuleApp);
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

			DeactivateRuleSetActionDef editedRSDeactivationActionDef = (DeactivateRuleSetActionDef)editedDef;

			// ActivationType is not compared, so a change to it alone reports no difference.
			if (this.Target != editedRSDeactivationActionDef.Target) {
				bHasDifferences = true;
				base.AddStandardChangeMessage(messages, "target rule set",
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
				// Pruning clears the target and still visits the versions, like the category action.
				this.Target = string.Empty;
				foreach (RuleElementVersion version in this.Versions)
					version.HandleRuleRefactor(e);
				return;
				}

			Expressions.Expression expr = new IxbeLix.Repository.Expressions.Expression(this.Target,false);
			// The target text is replaced only when the refactor actually changed the parsed
			// expression.
			if (this.TryChangeExpression(expr,e)) {
				System.Text.StringBuilder expressionBuilder
					= new System.Text.StringBuilder(100);
				expr.RootNode.BuildNodeExpression(ref expressionBuilder,ref e.CultureState);
				this.Target = expressionBuilder.ToString();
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
