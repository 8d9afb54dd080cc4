/*
 * Defines vocabulary templates that turn a template value into an action that activates or
 * deactivates rule sets, either by category name or by a single rule set name. Two abstract bases
 * hold the target name and share three duties: reporting a change message when the target differs
 * from an edited copy, adding a validation error when the target is empty, and retargeting the
 * name when a def of the matching kind is renamed. Each concrete subclass reports its TemplateType
 * and, in BuildActionDef, creates its action from the value's Name and Guid plus the base's
 * target. The rule-set pair also copies ActivationType into the action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;
using IxbeLix.Shared;

namespace IxbeLix.Repository.Vocabulary.DefTemplates
{
    /// <summary>
    /// Shared base for category templates. TargetCategory holds a category name, not a Guid, so
    /// renames must be followed through refactor events.
    /// </summary>
    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public abstract class ActivateCategoryTemplateDefBase : DefTemplateBaseDef
    {
        private string _targetCategory;
        public string TargetCategory
        {
            get => _targetCategory;
            set
            {
                // Raises PropertyChanged even when the value is unchanged.
                _targetCategory = value;
                OnPropertyChanged("TargetCategory");
            }
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            // The base result is kept, so changes found higher up are not lost; hasChanges can
            // only turn true below, never back to false.
            bool hasChanges = base.FindModifiedDifferences(editedDef, messages);
            // The cast assumes editedDef is the same kind of template; a def of an unrelated type
            // throws InvalidCastException instead of being reported as a difference.
            ActivateCategoryTemplateDefBase otherDef = (ActivateCategoryTemplateDefBase)editedDef;
            // Ordinal string comparison, so case matters and null differs from empty; for example
            // "Pricing" against "pricing" yields one change message.
            if (TargetCategory != otherDef.TargetCategory)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "target category", TargetCategory, otherDef.TargetCategory);
            }

            return hasChanges;
        }

        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
            // Both null and "" fail here, while a whitespace-only name such as " " passes
            // validation.
            if (string.IsNullOrEmpty(TargetCategory))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Target Category is required."));
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // Base handling runs before the retargeting, so any base reaction to the same event
            // happens first.
            base.HandleRuleRefactor(e);
            switch (e.RefactorType)
            {
                // Only DefRenaming is handled; every other refactor type leaves TargetCategory
                // untouched.
                case RuleRefactorType.DefRenaming:
                    {
                        // The cast assumes every DefRenaming event carries
                        // DefNameRefactorEventArgs, which supplies the old name, new name and
                        // renamed def.
                        DefNameRefactorEventArgs evt = (DefNameRefactorEventArgs)e;
                        // The name alone is not enough; only renames of a CategoryDef apply,
                        // because rule sets and other defs can share a name.
                        if (TargetCategory == evt.OldName && evt.Def is CategoryDef)
                            TargetCategory = evt.NewName;
                        break;
                    }
            }
        }
    }

    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ActivateCategoryTemplateDef : ActivateCategoryTemplateDefBase
    {
        /// <summary>
        /// This value tells activation templates apart from the deactivation subclass, which shares
        /// the same base and fields.
        /// </summary>
        public override TemplateType TemplateType => TemplateType.ActivateRulesetByCategory;

       
        /// <summary>
        /// The action reuses the value's Name and Guid, so it can take the value's place in the
        /// tree without breaking references.
        /// </summary>
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            // A new action is built on every call and the template is not changed, so one template
            // can produce actions for many values.
            return new ActivateCategoryActionDef()
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                Target = TargetCategory
            };
        }
    }

    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DeactivateCategoryTemplateDef : ActivateCategoryTemplateDefBase
    {
        public override TemplateType TemplateType => TemplateType.DeactivateRulesetByCategory;


        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            // TargetCategory is copied without a check, so an empty target reaches the action as
            // is; only validation reports it.
            return new DeactivateCategoryActionDef()
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                Target = TargetCategory
            };
        }
    }

    /// <summary>
    /// Shared base for rule-set templates. ActivationType is copied into the action but is not part
    /// of the difference check.
    /// </summary>
    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public abstract class ActivateRuleSetTemplateDefBase : DefTemplateBaseDef
    {
        private string _targetRuleset;
        public string TargetRuleset
        {
            get => _targetRuleset;
            set
            {
                _targetRuleset = value;
                OnPropertyChanged("TargetRuleset");
            }
        }

        private RuleSetActivationType _activationType;
        /// <summary>
        /// Like TargetRuleset, the setter raises PropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public RuleSetActivationType ActivationType
        {
            get => _activationType;
            set
            {
                _activationType = value;
                OnPropertyChanged("ActivationType");
            }
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool hasChanges = base.FindModifiedDifferences(editedDef, messages);
            ActivateRuleSetTemplateDefBase otherDef = (ActivateRuleSetTemplateDefBase)editedDef;
            // Only TargetRuleset is compared, so an edit that changes only ActivationType returns
            // false from this level.
            if (TargetRuleset != otherDef.TargetRuleset)
            {
                hasChanges = true;
                AddStandardChangeMessage(messages, "target ruleset", TargetRuleset, otherDef.TargetRuleset);
            }

            return hasChanges;
        }

        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
            // Null and "" both fail; the check does not confirm that a rule set with this name
            // exists.
            if (string.IsNullOrEmpty(TargetRuleset))
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Target RuleSet is required."));
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            base.HandleRuleRefactor(e);
            switch (e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    {
                        // The cast assumes DefRenaming events always carry
                        // DefNameRefactorEventArgs.
                        DefNameRefactorEventArgs evt = (DefNameRefactorEventArgs)e;
                        // Only renames of a RuleSetDef retarget this template; a category with the
                        // same old name is ignored.
                        if (TargetRuleset == evt.OldName && evt.Def is RuleSetDef)
                            TargetRuleset = evt.NewName;
                        break;
                    }
            }
        }
    }

    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class DeactivateRuleSetTemplateDef : ActivateRuleSetTemplateDefBase
    {
        public override TemplateType TemplateType => TemplateType.DeactivateRuleset;


        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            // ActivationType comes from the template, so every action built from this template
            // gets the same activation type, whatever the value holds.
            return new DeactivateRuleSetActionDef()
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                Target = TargetRuleset,
                ActivationType = ActivationType
            };
        }
    }

    [Serializable, XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ActivateRuleSetTemplateDef : ActivateRuleSetTemplateDefBase
    {
        public override TemplateType TemplateType => TemplateType.ActivateRuleset;

       
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            // Mirrors the deactivation build: the value's Name and Guid identify the action, and
            // target and activation type come from this template.
            return new ActivateRuleSetActionDef()
            {
                Name = valueDef.Name,
                Guid = valueDef.Guid,
                Target = TargetRuleset,
                ActivationType = ActivationType
            };
        }
    }
}
