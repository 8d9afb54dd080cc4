/*
 * Defines a template that clears a collection named by a single formula prototype with
 * placeholders. Validation requires the prototype, and refactoring and text search act on it.
 * BuildActionDef fills it from a TemplateValueDef's placeholder values to produce a
 * ClearCollectionActionDef, adding context wrapping when the value is in a referenced context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Repository.Decisions;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Expressions;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ClearCollectionTemplateDef : DefTemplateBaseDef
    {
        /// <summary>
        /// Paired with _collectionPrototypeError; both go by ref to the syntax helpers on every get
        /// and set.
        /// </summary>
        private string _targetCollectionPrototype;
        private bool _collectionPrototypeError;

        public string TargetCollectionPrototype
        {
            get { return GetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula); }
            set
            {
                SetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("TargetCollectionPrototype");
            }
        }

        /// <summary>
        /// The base refactoring runs first, and the prototype field is passed by ref so it is
        /// rewritten in place, not through the setter.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            base.HandleRuleRefactor(e);
            ChangePrototypeAsNeeded(ref _targetCollectionPrototype, e);  
        }

        /// <summary>
        /// Holds no child definition collections, so callers walking children get an empty array.
        /// </summary>
        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            return new RuleRepositoryDefCollection[0];
        }

        /// <summary>
        /// Only the presence of the prototype is checked here, reported with its own dedicated
        /// error.
        /// </summary>
        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);
            if (String.IsNullOrEmpty(TargetCollectionPrototype))
                errors.Add(RepositoryValidationErrors.TargetCollectionPrototypeIsRequired(this));
        }
        
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext r = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // Sets the Expressions flag when the lower-cased prototype contains searchText as a
            // substring.
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (TargetCollectionPrototype.ToLower().IndexOf(searchText) > -1)
                    r |= RuleTextSearchContext.Expressions;
            }
            return r;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool modified = base.FindModifiedDifferences(editedDef, messages);
            // Throws InvalidCastException if editedDef is another type; a differing prototype adds
            // one change message after the base ones.
            ClearCollectionTemplateDef actual = (ClearCollectionTemplateDef)editedDef;

            if (TargetCollectionPrototype != actual.TargetCollectionPrototype)
            {
                modified = true;
                AddStandardChangeMessage(messages, "target collection prototype", TargetCollectionPrototype, actual.TargetCollectionPrototype);
            }
            return modified;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            ClearCollectionActionDef ccAction = new ClearCollectionActionDef();
            ccAction.Name = valueDef.Name;
            ccAction.Guid = valueDef.Guid;

            // The collection name is filled from the value's placeholder values. In a referenced
            // context those values are wrapped in the outward-context function and the result
            // wrapped with the context, as in the assignment template.
            PlaceholderExpression targetExpression = new PlaceholderExpression(TargetCollectionPrototype);
            targetExpression.FillFromArguments(valueDef.PlaceholderValues);

            string context;
            if (valueDef.IsInReferencedContext(out context))
            {
                UnwrapPlaceholderContexts(targetExpression);
                ccAction.CollectionName = WrapContext(context, targetExpression.ToString());
            }
            else
            {
                ccAction.CollectionName = targetExpression.ToString();
            }
            
            return ccAction;
        }

        public override TemplateType TemplateType { get { return TemplateType.ClearCollection; } }

        public ClearCollectionTemplateDef() { }
    }
}
