using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using IxbeLix.Repository.Attributes;
using System.ComponentModel;
using IxbeLix.Repository.Platforms;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Repository.RuleElements
{
    ///<summary>
    ///Represents an action in a rule app that activates another rule set. This is the runtime equivalent of
    ///the Activate Rule action in the authoring environment.
    ///</summary>
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ActivateRuleSetActionDef : RuleActionDef
    {
        /// <summary>
        /// Backing field for Target; the getter turns null into an empty string, so callers never
        /// see null.
        /// </summary>
        private string _targetRuleSet;

        /// <summary>
        /// Left at the enum's default value until set, which the summary of ActivationType calls a
        /// normal activation.
        /// </summary>
        private RuleSetActivationType _activationType;

        ///<summary>
        ///The default constructor
        ///</summary>
        public ActivateRuleSetActionDef()
        {
        }

        ///<summary>
        ///Constructor specifying a name for the action
        ///</summary>
        ///<param name="name">Name of the action</param>
        public ActivateRuleSetActionDef(string name) : base(name)
        {
        }

        ///<summary>
        ///Constructor specifying a name and the name of another rule set to activate
        ///</summary>
        ///<param name="name">Name of the action</param>
        ///<param name="targetRuleSetName">Name of the target rule set</param>
        public ActivateRuleSetActionDef(string name, string targetRuleSetName)
            : base(name)
        {
            // Assigning through the property raises the change notifications, even during
            // construction.
            Target = targetRuleSetName;
        }

        ///<summary>
        ///Constructor specifying a name, the name of another rule set to activate, and the activation type of
        ///the action (as in a standard or a "sticky" activation)
        ///</summary>
        ///<param name="name">Name of the action</param>
        ///<param name="targetRuleSetName">Name of the target rule set</param>
        ///<param name="activationType">activation type (standard or sticky)</param>
        public ActivateRuleSetActionDef(string name, string targetRuleSetName, RuleSetActivationType activationType)
            : base(name)
        {
            Target = targetRuleSetName;
            ActivationType = activationType;
        }

        ///<summary>Constant specifying the type of action</summary>
        [XmlAttribute]
        public override RuleActionType RuleActionType
        {
            get { return RuleActionType.ActivateRuleSet; }
        }

        ///<summary>Whether or not this is allowed to appear within the context of a rule set action list</summary>
        [XmlIgnore]
        public override bool IsAllowedInParentContext
        {
            // With no owning rule set the action is allowed; otherwise optimized and
            // equivalence-restricted rule sets reject it.
            get
            {
                // No ActivateRuleSet actions are currently allowed in optimized or equivalence-only rule sets
                if (ThisRuleSet == null)
                    return true;
                return !ThisRuleSet.IsOptimizedOrEquivRestrictedRuleSet;
            }
        }

        /// <summary>Get the "element type" of this authoring def. Used in messages.</summary>
        [XmlIgnore]
        public override string AuthoringElementTypeName
        {
            get { return Strings.Activate_Rule_Set; }
        }

        /// <summary>Get the context within which to show this item.</summary>
        [XmlIgnore]
        public override string AuthoringContextName
        {
            get
            {
                // Trim lets a whitespace-only target show as the bracketed placeholder rather than
                // a trailing blank.
                if (Target.Trim() == string.Empty)
                    return "<" + Strings.Activate_Rule_Set + ">";
                return Strings.Activate_Rule_Set + " " + Target;
            }
        }

        /// <summary>
        /// The name of the target rule set to activate when this action is executed.
        /// </summary>
        [ModelProperty]
        public string Target
        {
            get
            {
                if (_targetRuleSet == null)
                    _targetRuleSet = string.Empty;
                return _targetRuleSet;
            }
            set
            {
                // Only a real change is stored and announced, so setting the same name twice
                // raises no events.
                if (value != _targetRuleSet)
                {
                    _targetRuleSet = value;
                    OnPropertyChanged("Target");
                    // The tree name is derived from the target, so it is announced as changed as
                    // well.
                    OnPropertyChanged("AuthoringElementTreeName");
                }
            }
        }

        /// <summary>
        /// The activation type for this action. When not specified, this represents a normal activation
        /// </summary>
        [ModelProperty]
        public RuleSetActivationType ActivationType
        {
            get { return _activationType; }
            set
            {
                // Same rule as Target: an unchanged value raises no notification.
                if (value != _activationType)
                {
                    _activationType = value;
                    OnPropertyChanged("ActivationType");
                }
            }
        }

        /// <summary>
        /// Validates a property on the element. Note that client code should rarely need to call this method; it is
        /// used to support the IDataErrorInfo interface.
        /// </summary>
        /// <param name="name">The name of the property to validate.</param>
        /// <returns>Any validation error.</returns>
        protected override string ValidateProperty(string name)
        {
            string result = null;

            if (name == "Target")
            {
                // Target never returns null, so in practice this catches only the empty string;
                // whitespace alone passes here.
                if (string.IsNullOrEmpty(Target))
                    result = "Target rule set is required.";
            }
            else
                result = base.ValidateProperty(name);

            return result;
        }

        /// <summary>
        /// Gets the actual target rule set entry point based off of the set target rule set name.
        /// </summary>
        /// <returns>Returns the actual rule set entry point matching the target rule set name.</returns>
        public RuleSetDef GetTargetRuleSet()
        {
            // The stored target is trimmed before comparing, but candidate names are used as they
            // are.
            string target = Target.Trim();

            foreach (RuleSetDef rsd in GetPossibleRuleSets())
            {
                string rsdName;
                // Independent rule sets are matched by their path plus ".Ruleset"; for a path "A",
                // the target must read "A.Ruleset".
                if (rsd.IsIndependent)
                    rsdName = string.Format("{0}.Ruleset", rsd.AuthoringElementPath);
                else
                    rsdName = rsd.AuthoringElementPath;

                if (target == rsdName)
                {
                    // The first match wins, in the order that GetPossibleRuleSets builds its list.
                    return rsd;
                }
            }
            // Null means no rule set in the rule app matches, including when the action has no
            // rule app.
            return null;
        }

        /// <summary>
        /// Gets an array of possible rule sets that this action can point to.
        /// </summary>
        /// <returns>An array of possible rule sets.</returns>
        public RuleSetDef[] GetPossibleRuleSets()
        {
            // ThisRuleApp may be null; the static overload then returns an empty array.
            return GetPossibleRuleSets(ThisRuleApp);
        }

        /// <summary>Gets the possible rule sets for the RuleApplicationDef</summary>
        /// <param name="ruleAppDef">RuleApplicationDef</param>
        /// <returns>Array of RuleSetDefs</returns>
        internal static RuleSetDef[] GetPossibleRuleSets(RuleApplicationDef ruleAppDef)
        {
            // Only return valid rule sets
            List<RuleSetDef> ruleSetList = new List<RuleSetDef>();
            // Standalone rule sets are deduplicated, but entity and field rule sets are appended
            // without that check and may repeat.
            if (ruleAppDef != null)
            {
                // First add standalone rule sets.
                foreach (RuleSetDef ruleSet in ruleAppDef.GetAllRuleSets())
                    if (!ruleSetList.Contains(ruleSet))
                        ruleSetList.Add(ruleSet);

                // Go through all entities, and add all of their rule sets
                foreach (EntityDef entityDef in ruleAppDef.Entities)
                {
                    // Entity-level rule sets come before the rule sets of the entity's fields and
                    // nested fields.
                    ruleSetList.AddRange(entityDef.GetAllRuleSets());
                    foreach (FieldDef fieldDef in entityDef.Fields)
                        GetPossibleRuleSetsRecurse(fieldDef, ruleSetList);
                }
            }

            return ruleSetList.ToArray();
        }

        /// <summary>
        /// Depth-first walk that adds each field's rule sets and then those of its sub-fields, at
        /// any depth.
        /// </summary>
        private static void GetPossibleRuleSetsRecurse(FieldDef field, List<RuleSetDef> ruleSetList)
        {
            ruleSetList.AddRange(field.GetAllRuleSets());

            foreach (FieldDef subField in field.Fields)
                GetPossibleRuleSetsRecurse(subField, ruleSetList);
        }

        /// <summary>
        /// Looks for specific differences between this def and another ActivateRuleSetActionDef
        /// </summary>
        /// <param name="editedDef">The other ActivateRuleSetActionDef to look for differences against</param>
        /// <returns>True of False as to whether or not any differences were found</returns>
        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, Differences.RuleRepositoryDifferenceMessageCollection messages)
        {
            bool differenceFound = false;
            // The cast throws if editedDef is some other def type, so callers must pass an
            // ActivateRuleSetActionDef.
            ActivateRuleSetActionDef that = (ActivateRuleSetActionDef)editedDef;

            // Only the target is compared; a change in ActivationType alone is not reported.
            if (Target != that.Target)
            {
                differenceFound = true;
                AddStandardChangeMessage(messages, "target rule set", Target, that.Target);
            }

            return differenceFound;
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Pruning clears the target outright instead of rewriting it.
            if (e.RefactorType == RuleRefactorType.PruneSyntax)
            {
                Target = string.Empty;
            }
            else
            {
                // The target is parsed as an expression so that a rename can rewrite the rule set
                // reference inside it.
                Expressions.Expression expr = new Expressions.Expression(Target, false);
                if (TryChangeExpression(expr, e))
                {
                    // The target is rebuilt from the rewritten parse tree, in the culture state
                    // carried by the event.
                    StringBuilder stringBuilder = new StringBuilder(100);
                    expr.RootNode.BuildNodeExpression(ref stringBuilder, ref e.CultureState);
                    Target = stringBuilder.ToString();
                }
            }
            // Versions are refactored after the current definition, whether or not the target
            // changed.
            foreach (RuleElementVersion versionDef in Versions)
                versionDef.HandleRuleRefactor(e);
        }

        internal override bool SupportsPlatform(PlatformValidation platform, out BuildErrorMessage error)
        {
            // Only the IxbeLix and universal platforms can run this action.
            if ((platform == PlatformValidation.IxbeLix) || (platform == PlatformValidation.Universal))
            {
                error = null;
                return true;
            }
            // Every other platform fails, and the message always names JavaScript whatever
            // platform was asked for.
            error = AuthoringErrorMessages.Factory.PlatformNotSupportedRuleElement(Name, PlatformValidation.JavaScript.ToString());
            return false;
        }
    }
}
