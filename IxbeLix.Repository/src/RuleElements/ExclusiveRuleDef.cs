using System;
using System.Data;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.Platforms;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleFlow;
using IxbeLix.Common.Exceptions;

namespace IxbeLix.Repository.RuleElements {
    #region ExclusiveRuleDef

    /// <summary>
    /// ExclusiveRuleDef defines a container for multiple 'Conditions' of 'Then' blocks.
    /// Like SimpleRuleDef, AllRulesDef or FirstBestRuleDef would do, although conditions are evaluated
    /// until the first <see cref="Condition"/> evaluates to boolean <c>true</c>,
    /// at which case it's <see cref="RuleElementDef.SubRules"/> execute, skipping
    /// all other rules within this set.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ExclusiveRuleDef : RuleElementDef, IContainsRuleElements, IContainsConditions, IContainsContextVersionSettings, IRuleFlowCondition {

        #region Construct

        /// <summary>
        /// Construct an empty one.
        /// </summary>
        public ExclusiveRuleDef() {
        }
        #endregion
        #region Constructor with Name

        /// <summary>
        /// Construct with a name.
        /// </summary>
        /// <param name="name"></param>
        public ExclusiveRuleDef(string name)
            : base(name) {
        }
        #endregion

        #region IRuleFlowCondition representation

        #region Condition

        /// <summary>
        /// Represents the first <see cref="ConditionDef.Condition"/> in the <see cref="ExclusiveRuleDef"/> collection.
        /// If the collection is empty, it creates one on the fly.
        /// This condition is evaluated first.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        CalcDef IRuleFlowCondition.Condition {
            get {
                // Reading the condition of an empty rule adds a SimpleRuleDef as a side effect, so
                // even a read changes the Conditions collection.
                if (Conditions.Count == 0)
                    Conditions.Add(new SimpleRuleDef());
                return Conditions[0].Condition;
                }
            }
        #endregion
        #region TrueRules

        /// <summary>
        /// Represents the first <see cref="SimpleRuleDef.SubRules" /> in the <see cref="ExclusiveRuleDef" /> collection.
        /// If the collection is empty, it creates one on the fly.
        /// These rules are executed when the first condition evaluates to <c>true</c>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        RuleElementDefCollection IRuleFlowCondition.TrueRules {
            get {
                // Shares the lazy-add behaviour with Condition, so whichever getter runs first
                // creates the single branch both return.
                if (Conditions.Count == 0)
                    Conditions.Add(new SimpleRuleDef());
                return Conditions[0].SubRules;
                }
            }
        #endregion
        #region FalseRules

        /// <summary>
        /// Represents the <see cref="RuleElementDef.SubRules" /> in the <see cref="ExclusiveRuleDef" /> instance.
        /// This rules are executed only if no <see cref="ConditionDef.Condition"/> evaluates to <c>true</c>.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        RuleElementDefCollection IRuleFlowCondition.FalseRules {
            // The else branch maps to the default sub rules, which run only when no condition
            // matches.
            get { return DefaultSubRules; }
            }
        #endregion
        #region IsExclusive

        /// <summary>
        /// Always true.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        bool IRuleFlowCondition.IsExclusive {
            get { return true; }
            }
        #endregion
        #endregion

		#region IsAllowedInParentContext

		/// <summary>
		/// Allow drag and drop, cut and paste.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
		public override bool IsAllowedInParentContext {
			get	{
				return true;
				}
			}
		#endregion
		#region RuleType

		/// <summary>
		/// If-Then-Else is of RuleType ExclusiveRule.
		/// </summary>
        [XmlAttribute]
		public override RuleElementType RuleElementType {
			get { return RuleElementType.ExclusiveRule; }
			}
		#endregion

		#region SubRulesRoot

		/// <summary>
		/// Represents the virtual root of the sub rules.
		/// </summary>
		public ExclusiveRuleDefaultRootDef DefaultSubRulesRoot {
			get {
				if (_exclusiveRuleDefaultRootDef == null) {
					_exclusiveRuleDefaultRootDef = new ExclusiveRuleDefaultRootDef(this);
				}
				return _exclusiveRuleDefaultRootDef;
				}
			set {
				_exclusiveRuleDefaultRootDef = value;
				// The default sub rules collection must point at the new root so its items take
				// that root as their parent.
				if (_exclusiveRuleDefaultRootDef != null) {
					_exclusiveRuleDefaultRootDef.SetParent(this);
					this.DefaultSubRules._itemParent = _exclusiveRuleDefaultRootDef;
					}
				}
			}
        private ExclusiveRuleDefaultRootDef _exclusiveRuleDefaultRootDef;
        #endregion

		#region GetAllRootItems

		/// <summary>
		/// Return all root 'containers' for this repository object type.
		/// </summary>
		/// <returns></returns>
		public override RuleRepositoryDefBase[] GetAllRootItems() {
			return new RuleRepositoryDefBase[] { this.DefaultSubRulesRoot };
		}
		#endregion

		#region Conditions

		/// <summary>
		/// Sets/returns the Conditions for an individual SimpleRule.
		/// </summary>
		public SimpleRuleDefCollection Conditions {
			get {
				if (_conditions == null) {
					_conditions = new SimpleRuleDefCollection(this);
				}
				return _conditions;
				}
			set {
				_conditions = value;
				if (_conditions != null) {
					_conditions._itemParent = this;
				}
			}
        }
        private SimpleRuleDefCollection _conditions;
        #endregion
        #region DefaultSubRules

        /// <summary>
        /// Sets/gets the collection of rules to be executed when no conditions are met for this ExclusiveRule.
        /// </summary>
        public RuleElementDefCollection DefaultSubRules {
            get {
                if (_defaultSubRules == null) {
                    // The collection is parented to the virtual default root, not to this rule, so
                    // its items report that root as their parent.
                    _defaultSubRules = new RuleElementDefCollection(DefaultSubRulesRoot);
                    }
                return _defaultSubRules;
                }
            set {
                _defaultSubRules = value;
                if (_defaultSubRules != null) {
                    // Assigning a collection reparents it to the default root, creating the root
                    // if needed.
                    _defaultSubRules._itemParent = DefaultSubRulesRoot;
                    }
                }
            }
        private RuleElementDefCollection _defaultSubRules;

        #endregion

        #region HandleRuleRefactor

        /// <summary>
		/// Provides the mechanism for refactoring a group of rules and
		/// then having the Rule Element fix up its references as
		/// necessary.
		/// </summary>
		/// <param name="e"></param>
		internal override void HandleRuleRefactor(RuleRefactorEventArgs e) {
			// Conditions are refactored first, then the default branch, then the versions.
			for (int index = 0;index < this.Conditions.Count;index++) {
				this.Conditions[index].HandleRuleRefactor(e);
			}

			for (int index = 0;index < this.DefaultSubRules.Count;index++) {
				this.DefaultSubRules[index].HandleRuleRefactor(e);
			}

			foreach (RuleElementVersion version in this.Versions) {
				version.HandleRuleRefactor(e);
			}
		}
		#endregion
		#region GetChildCollection

		/// <summary>
		/// If-Then-Else does support rule elements as direct children
		/// </summary>
		/// <param name="collectionMemberType"></param>
		/// <returns></returns>
		public override RuleRepositoryDefCollection GetChildCollection(Type collectionMemberType) {
			// Simple rules, and the general RuleElementDef type, are directed to Conditions, so they
			// become new branches; other rule elements go to the default sub rules.
			if (collectionMemberType != typeof(RuleElementDef)
				&& !ReflectionUtils.IsOrIsSubclassOf(typeof(SimpleRuleDef),collectionMemberType)
				&& ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef),collectionMemberType)) {
				return this.DefaultSubRules;
			}
			if (ReflectionUtils.IsOrIsSubclassOf(typeof(RuleElementDef),collectionMemberType)) {
				return this.Conditions;
			}
			else {
				throw new ApplicationException("Unsupported type: " + collectionMemberType.Name);
			}
		}
		/// <summary>
		/// If-Then-Else does have sub rules
		/// </summary>
		/// <returns></returns>
		public override RuleRepositoryDefCollection[] GetAllChildCollections() {
			return new RuleRepositoryDefCollection[]{this.Conditions,this.DefaultSubRules};
		}
		#endregion

		#region ParentCollection

		/// <summary>
		/// Returns a reference to the collection to which this rule
		/// belongs in the current parent's collection.
		/// </summary>
		[XmlIgnore]
		public override RuleRepositoryDefCollection ParentCollection {
			get {
				if (this.Parent == null) {
					// Throws instead of returning null when the parent is missing, so callers need
					// not check for null.
					throw new RuleException("Parent has not been set for '" + this.Name + "'");
				}
				return this.Parent.GetChildCollection(typeof(RuleElementDef));
			}
		}
		#endregion
		#region AuthoringContextName
		/// <summary>
		/// Returns title.
		/// </summary>
        [XmlIgnore]
		public override string AuthoringContextName {
			get {
				return "<" + Strings.If_Then_Else + ">";
				}
			}
		#endregion
		#region AuthoringElementTypeName
		/// <summary>
		/// Returns type name.
		/// </summary>
        [XmlIgnore]
		public override string AuthoringElementTypeName {
			get {
				return Strings.If_Then_Else;
				}
			}
        #endregion					
        #region DefaultBaseName
        /// <summary>
        /// Base name used when creating new instances
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DefaultBaseName {
            get {
                return "Rule";
                }
            }
        #endregion					
        #region CheckForValidationErrors

        /// <summary>
        /// Check for naming errors
        /// </summary>
        /// <param name="errors"></param>
		internal override void CheckForValidationErrors(List<CompileError> errors) {

			base.CheckForValidationErrors(errors);

            RepositoryValidation.CheckFor_InvalidName(this, false, this.Name, false, errors);
        }
		#endregion

		#region RuleElements

		/// <summary>
		/// Returns the top level rule elements defined in the default sub rules.
		/// </summary>
		[XmlIgnore]
		RuleElementDefCollection IContainsRuleElements.RuleElements {
			get { return this.DefaultSubRules; }
			set { this.DefaultSubRules = value; }
        }
        #endregion

        #region IContainsContextVersionSettings
        /// <summary>
        /// Determines if the if then contains any "Context Direction Version Settings" information.
        /// </summary>
        public bool HasContextVersionSettings
        {
            get { return _hasContextVersionSettings; }
            set { _hasContextVersionSettings = value; }
        }
        private bool _hasContextVersionSettings;

        /// <summary>
        /// The name of the field where Effective Date is stored.
        /// </summary>
        public string VersionEffectiveDateFieldName
        {
            get
            {
                // A null or empty stored name falls back to the text "Today()".
                if (!string.IsNullOrEmpty(_versionEffectiveDateFieldName))
                    return GetStringFromInvariantCulture(_versionEffectiveDateFieldName);

                return "Today()";
            }
            set { _versionEffectiveDateFieldName = SetStringToInvariantCulture(value); }
        }
        private string _versionEffectiveDateFieldName;

        /// <summary>
        /// This is necessary to support NET XML serialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public bool VersionEffectiveDateFieldNameSpecified
        {
            get
            {
                // Both the default and an explicitly stored "Today()" leave this false, so
                // XmlSerializer omits the attribute in either case.
                return VersionEffectiveDateFieldName != "Today()";
            }
        }

        /// <summary>
        /// The name of the field where Created Date is stored.
        /// </summary>
        public string VersionCreatedDateFieldName
        {
            get
            {
                if (!string.IsNullOrEmpty(_versionCreatedDateFieldName))
                    return GetStringFromInvariantCulture(_versionCreatedDateFieldName);

                return "Today()";
            }
            set { _versionCreatedDateFieldName = SetStringToInvariantCulture(value); }
        }
        private string _versionCreatedDateFieldName;

        /// <summary>
        /// This is necessary to support NET XML serialization.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [XmlIgnore]
        public bool VersionCreatedDateFieldNameSpecified
        {
            get
            {
                // Same rule as the effective date: a value equal to "Today()" is not written.
                return VersionCreatedDateFieldName != "Today()";
            }
        }

        #endregion

        #region ContainsText
        /// <summary>
        /// Does the expression represented by this def contain the search
        /// text?
        /// </summary>
        /// <param name="searchMode">search mode</param>
        /// <param name="searchText">search text</param>
        /// <param name="recurseIntoChildren">recurse into children?</param>
        /// <returns></returns>
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren) {

            RuleTextSearchContext retVal = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            // Children are searched only when recursion is requested, covering both the condition
            // branches and the default branch.
            if (recurseIntoChildren) {
                // check conditions
                foreach (SimpleRuleDef condition in this.Conditions) {
                    retVal |= condition.ContainsText(searchMode, searchText, recurseIntoChildren);
                    }

                // check default subrules
                foreach (RuleElementDef child in this.DefaultSubRules) {
                    retVal |= child.ContainsText(searchMode, searchText, recurseIntoChildren);
                    }
                }

            return retVal;
            }
        #endregion

        }
    #endregion
}
