/*
 * Holds a template for removing one member from a collection, made of a collection expression and
 * a member index expression that both may contain placeholders. BuildActionDef fills the
 * placeholders from each template value. Inside a referenced context it also wraps both results in
 * the context path. Validation, text search and difference reporting look at the collection
 * expression beyond the base checks, while refactoring updates both expressions.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Repository.Attributes;
using IxbeLix.Repository.Utilities;
using System.Xml.Serialization;
using IxbeLix.Repository.Templates;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Vocabulary.DefTemplates
{
    [Serializable]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class RemoveCollectionMemberTemplateDef : DefTemplateBaseDef
    {
        private string _targetCollectionPrototype = null;
        private string _targetCollectionMemberIndexPrototype = null;
        /// <summary>
        /// Both prototype properties pass this single flag to GetSyntaxInvariant and
        /// SetSyntaxInvariant, so they share its state.
        /// </summary>
        private bool _collectionPrototypeError = false;

        public string TargetCollectionPrototype
		{
            // Reads and writes go through GetSyntaxInvariant and SetSyntaxInvariant with the
            // Formula parse format instead of using the raw field directly.
            get { return GetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula); }
            set
            {
                SetSyntaxInvariant(ref _targetCollectionPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("TargetCollectionPrototype");
            }
        }

        public string TargetCollectionMemberIndexPrototype
        {
            get { return GetSyntaxInvariant(ref _targetCollectionMemberIndexPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula); }
            set
            {
                SetSyntaxInvariant(ref _targetCollectionMemberIndexPrototype, ref _collectionPrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("TargetCollectionMemberIndexPrototype");
            }
        }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            // The base runs first. The two prototypes are then changed through their backing
            // fields, so the property setters are not run.
            base.HandleRuleRefactor(e);

            // Both the collection prototype and the index prototype are updated on refactor.
            ChangePrototypeAsNeeded(ref _targetCollectionPrototype, e);
            ChangePrototypeAsNeeded(ref _targetCollectionMemberIndexPrototype, e);
        }

        public override RuleRepositoryDefCollection[] GetAllChildCollections()
        {
            // Placeholders is the only child collection reported for this template.
            return new RuleRepositoryDefCollection[]
			{
				this.Placeholders
			};
        }

        protected override void GetInvalidMessagesListInternal(bool ruleAppValidation, List<CompileError> errors)
        {
            base.GetInvalidMessagesListInternal(ruleAppValidation, errors);

            // An empty collection prototype is an error; the index prototype is not required by
            // this check.
            if (string.IsNullOrEmpty(TargetCollectionPrototype))
            {
                errors.Add(RepositoryValidationErrors.TargetCollectionPrototypeIsRequired(this));
            }
            else
            {
                ValidatePlaceholderUsages("Target Collection", new PlaceholderExpression(TargetCollectionPrototype), false, errors);
            }
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext returnResults = base.ContainsText(searchMode, searchText, recurseIntoChildren);

            // Expressions is a flag bit, so this test holds whenever it is among several requested
            // modes. The prototype is lowercased and searchText is used as given, so "Orders.Item"
            // becomes "orders.item" and matches a search for "orders".
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (this.TargetCollectionPrototype.ToLower().IndexOf(searchText) > -1)
                {
                    returnResults |= RuleTextSearchContext.Expressions;
                }
            }

            return returnResults;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
		{
			bool differencesFound = base.FindModifiedDifferences(editedDef, messages);

            RemoveCollectionMemberTemplateDef edited = (RemoveCollectionMemberTemplateDef)editedDef;

            // Beyond the base, only the collection prototype is compared.
            if (this.TargetCollectionPrototype != edited.TargetCollectionPrototype)
            {
                differencesFound = true;
                AddStandardChangeMessage(messages, "target collection prototype", this.TargetCollectionPrototype, edited.TargetCollectionPrototype);
            }

            return differencesFound;
        }

        public override RuleActionDef BuildActionDef(TemplateValueDef valueDef)
        {
            var actionDef = new RuleElements.RemoveCollectionMemberActionDef();
            actionDef.Name = valueDef.Name;
            actionDef.Guid = valueDef.Guid;

            // New expressions are built for each value, so the template's prototypes stay
            // unchanged from one value to the next.
            var collPrototypeExp = new PlaceholderExpression(TargetCollectionPrototype);
            collPrototypeExp.FillFromArguments(valueDef.PlaceholderValues);

            var indexExp = new PlaceholderExpression(TargetCollectionMemberIndexPrototype);
            indexExp.FillFromArguments(valueDef.PlaceholderValues);

            string contextPath;
            // Inside a referenced context, the collection name and the index expression both get
            // their placeholder contexts unwrapped and are then wrapped in contextPath. Otherwise
            // the filled text is used directly.
            if (valueDef.IsInReferencedContext(out contextPath))
            {
                // Placeholder contexts are unwrapped for both values, and both values
                // are wrapped in the context path.
                UnwrapPlaceholderContexts(collPrototypeExp);
                UnwrapPlaceholderContexts(indexExp);

                actionDef.CollectionName = WrapContext(contextPath, collPrototypeExp.ToString());
                actionDef.MemberIndexExpression = WrapContext(contextPath, indexExp.ToString());
            }
            else
            {
                actionDef.CollectionName = collPrototypeExp.ToString();
                actionDef.MemberIndexExpression = indexExp.ToString();
            }

            return actionDef;
        }

		public override TemplateType TemplateType
		{
			get { return TemplateType.RemoveCollectionMember; }
		}

    }
}
