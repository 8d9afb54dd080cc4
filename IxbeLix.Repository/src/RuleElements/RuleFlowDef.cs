/*
 * Defines a rule set variant whose execution follows a designed flow. New instances get an empty
 * designer layout and are set to SequentialRunOnce running with Explicit firing, and validation
 * rejects any other run or fire mode on top of what a RuleFlowValidator reports. An ordinary
 * RuleSetDef becomes a flow through Promote, which runs a RuleFlowPromoter. CopyPromoteValues
 * carries identity, catalog, category and, for independent sources only, parameter values onto the
 * new flow. The designer layout and authoring state are serialized as properties, and the
 * authoring state is written only when it holds items or connections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Lexicon;
using IxbeLix.Repository.RuleFlow;

namespace IxbeLix.Repository.RuleElements
{
    /// <summary>
    /// Derives from RuleSetDef, so Parent, IsIndependent and the run and fire mode getters behave
    /// as they do for any rule set, including the forced values for independent sets.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    /// <summary>
    /// Rule flow is an entity assembly that allows an author to define
    /// the order of execution, conditions, transitions, and assignment
    /// decisions used ixbelix processing.
    /// </summary>
    public class RuleFlowDef : RuleSetDef, IRuleFlow
    {
        /// <summary>
        /// Three fixed, shared identifiers exposed for flow shapes; they are the same for every
        /// instance and are never regenerated.
        /// </summary>
        public static readonly Guid StartShapeID = new Guid(@"7CB2FFCC-901B-4E62-8CC0-E433EBDF9F40");
        public static readonly Guid EndShapeID = new Guid(@"A370B937-F6D5-4E65-A7A1-86D2C14196C2");
        public static readonly Guid OrphanShapeID = new Guid(@"706373A2-F6B7-4875-A74F-F75698CE9512");
        private RuleFlowDesignerLayout _designerLayout;
        private RuleFlowDesignerState _authoringState;
        /// <summary>
        /// Matches the type ConditionRuleElementDef builds, so callers that check a condition
        /// element's type and callers that create one agree.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public const RuleElementType ConditionRuleElementType = RuleElementType.ExclusiveRule;

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleFlowDef"/> class.
        /// </summary>
        public RuleFlowDef()
        {
            // Both constructors share Initialize so every new flow starts in the modes that
            // GetInvalidMessagesListInternal requires.
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RuleFlowDef"/> class.
        /// </summary>
        /// <param name="name">Name of the RuleFlowDef.</param>
        public RuleFlowDef(string name)
            : base(name)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Only the layout is created here; _authoringState stays null until assigned, which
            // AuthoringStateSpecified treats as empty.
            _designerLayout = new RuleFlowDesignerLayout();
            // These go through the inherited virtual setters; FireMode raises FireModeChanged and
            // PropertyChanged when the stored value changes.
            RunMode = RuleSetRunMode.SequentialRunOnce;
            FireMode = RuleSetFireMode.Explicit;
        }

        [XmlIgnore]
        /// <summary>
        /// User displayed name for the RuleFlow asset.
        /// </summary>
        public override string AuthoringElementTypeName
        {
            get { return @"Rule Flow"; }
        }

        /// <summary>
        /// Layout of the RuleFlow (the visual editing component).
        /// </summary>
        public RuleFlowDesignerLayout DesignerLayout
        {
            get { return _designerLayout; }
            set { _designerLayout = value; }
        }

        /// <summary>
        /// Layout of the data you selected from the left side of the RuleFlow.
        /// </summary>
        public RuleFlowDesignerState AuthoringState
        {
            get { return _authoringState; }
            set { _authoringState = value; }
        }

        /// <summary>
        /// Boolean that checks to see if the AuthoringState is empty.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool AuthoringStateSpecified
        {
            // Follows the XmlSerializer "Specified" convention: AuthoringState is written only
            // when it is non-null and has at least one item or connection, so an empty state with
            // zero items and zero connections is left out. The setter does nothing, so reading the
            // XML never changes it.
            get { return _authoringState != null && _authoringState.Items.Count + _authoringState.Connections.Count > 0; }
            set { }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DefaultBaseName
        {
            get
            {
                string parentName;
                // Picks the name prefix by parent kind: under a rule set root whose own parent is
                // the application, the application name is used. For example, an application
                // "Loans" gives "Loans.RuleFlow". A direct application parent also uses its name;
                // any other parent uses its authoring path.
                if (Parent != null)
                {
                    if (Parent is RuleSetRootDef && Parent.Parent != null && Parent.Parent is RuleApplicationDef)
                        parentName = Parent.Parent.Name;
                    else if (Parent is RuleApplicationDef)
                        parentName = Parent.Name;
                    else
                        parentName = Parent.AuthoringElementPath;
                }
                else
                    parentName = base.DefaultBaseName;
                parentName += ".RuleFlow";
                // When ConvertToValidNameNullRet returns null, the fixed name "DefaultName" is
                // used instead.
                return ReservedWordProvider.ConvertToValidNameNullRet(parentName) ?? "DefaultName";
            }
        }

        public static RuleFlowDef Promote(RuleSetDef ruleSetDef, bool replaceRuleSet)
        {
            // The promoter does the conversion during Visit, and its RuleFlowDef property holds
            // the result, so Visit must finish before that property is read.
            RuleFlowPromoter promoter = new RuleFlowPromoter(ruleSetDef, replaceRuleSet);
            promoter.Visit();
            return promoter.RuleFlowDef;
        }

        [Obfuscation]
        internal static void CopyPromoteValues(RuleSetDef sourceRuleSetDef, RuleFlowDef targetRuleFlowDef)
        {
            targetRuleFlowDef.Name = sourceRuleSetDef.Name;
            targetRuleFlowDef.Guid = sourceRuleSetDef.Guid;
            targetRuleFlowDef.Revision = sourceRuleSetDef.Revision;
            targetRuleFlowDef.CatalogCheckedOutTo = sourceRuleSetDef.CatalogCheckedOutTo;
            targetRuleFlowDef.CatalogDefState = sourceRuleSetDef.CatalogDefState;
            targetRuleFlowDef.CatalogSharingState = sourceRuleSetDef.CatalogSharingState;
            targetRuleFlowDef.CatalogState = sourceRuleSetDef.CatalogState;
            targetRuleFlowDef.CatalogUpdatedState = sourceRuleSetDef.CatalogUpdatedState;
            targetRuleFlowDef.IsActive = sourceRuleSetDef.IsActive;
            // Attributes are copied through Copy rather than shared. Comments and the catalog
            // fields are assigned directly.
            targetRuleFlowDef.Attributes = sourceRuleSetDef.Attributes.Copy();
            targetRuleFlowDef.Comments = sourceRuleSetDef.Comments;
            System.Collections.IList cats = targetRuleFlowDef.AssignedCategories;
            // Categories are appended to the target's existing list without clearing it first, so
            // a target that already has categories keeps them too.
            foreach (string cat in sourceRuleSetDef.AssignedCategories)
            {
                cats.Add(cat);
            }

            // Parameters are copied only from independent rule sets; for others the method ends
            // after the categories.
            if (!sourceRuleSetDef.IsIndependent)
                return;

            foreach (RuleSetParameterDef param in sourceRuleSetDef.Parameters)
            {
                targetRuleFlowDef.Parameters.Add(param.CopyWithSameGuids());
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            // During application-wide validation, the inherited rule set checks also run, in
            // addition to the flow-specific ones.
            GetInvalidMessagesListInternal(true, errors);
        }

        protected virtual void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            if (ruleAppValidation)
            {
                // Base checks run only in application-wide mode; Validate passes false, so it
                // reports just the flow and mode problems.
                base.CheckForValidationErrors(errors);
            }
            RuleFlowValidator validator = new RuleFlowValidator(this, ruleAppValidation);
            validator.Visit();
            if (!validator.IsValid)
            {
                foreach (string message in validator.Messages)
                {
                    errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, message));
                }
            }
            // Because the inherited getters return SequentialRunOnce and Explicit whenever the
            // flow is independent, these two errors can appear only for flows placed under an
            // entity, field or decision.
            if (RunMode != RuleSetRunMode.SequentialRunOnce)
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, @"A RuleFlow may not have a run mode other than " + RuleSetRunMode.SequentialRunOnce.ToString()));
            if (FireMode != RuleSetFireMode.Explicit)
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, @"A RuleFlow may not have a fire mode other than " + RuleSetFireMode.Explicit.ToString()));
        }

        public bool Validate(out string[] messages)
        {
            List<CompileError> errors = new List<CompileError>();
            // Uses the non-application mode, so the inherited rule set checks are skipped here.
            GetInvalidMessagesListInternal(false, errors);
                        
            List<string> msgs = new List<string>();
            foreach (CompileError e in errors)
            {
                msgs.Add(e.ToString());
            }
            messages = msgs.ToArray();
            // Success means no errors at all, so a mode error alone makes this return false even
            // when the validator itself passed.
            return messages.Length == 0;
        }

        /// <summary>
        /// Validates any rule set as a flow with only the RuleFlowValidator: no run or fire mode
        /// checks are made, and the result is the validator's IsValid rather than an empty message
        /// list.
        /// </summary>
        public static bool Validate(RuleSetDef ruleSetDef, out string[] messages)
        {

            RuleFlowValidator validator = new RuleFlowValidator(ruleSetDef, false);
            validator.Visit();
            messages = validator.Messages.ToArray();
            return validator.IsValid;
        }

        /// <summary>
        /// Creates a condition rule element with a default condition.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static RuleElementDef ConditionRuleElementDef()
        {
            // A freshly built exclusive rule is given one SimpleRuleDef condition when it has
            // none, so the returned element always has at least one condition.
            ExclusiveRuleDef exRule = new ExclusiveRuleDef();

            if (exRule.Conditions.Count == 0)
            {
                exRule.Conditions.Add(new SimpleRuleDef());
            }
            return exRule;
        }
    }
}
