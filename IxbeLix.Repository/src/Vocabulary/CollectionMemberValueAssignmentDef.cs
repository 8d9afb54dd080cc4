/*
 * Pairs a collection member name with a formula prototype giving its value; its parent may be an
 * add-collection-member template. Validation requires both and checks that each placeholder in the
 * prototype is declared by that parent template. Refactoring rewrites the prototype, and text
 * search and difference reporting cover both values. The prototype goes through the syntax helpers
 * on every get and set.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Templates;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class CollectionMemberValueAssignmentDef : RuleRepositoryDefBase
    {
        string _memberName;
        string _memberValuePrototype;
        bool _memberValuePrototypeError;

        public CollectionMemberValueAssignmentDef() { }

        /// <summary>
        /// Writes the fields directly, so no change notification is raised and SetSyntaxInvariant
        /// is not called.
        /// </summary>
        public CollectionMemberValueAssignmentDef(string memberName, string memberValuePrototype)
        {
            _memberName = memberName;
            _memberValuePrototype = memberValuePrototype;
        }

        public string MemberName
        {
            get { return _memberName; }
            set
            {
                // Notifies only when the name actually changes.
                if (_memberName != value)
                {
                    _memberName = value;
                    OnPropertyChanged("MemberName");
                }
            }
        }

        public string MemberValuePrototype
        {
            get { return GetSyntaxInvariant(ref _memberValuePrototype, ref _memberValuePrototypeError, FormulaParseFormat.Formula); }
            set
            {
                SetSyntaxInvariant(ref _memberValuePrototype, ref _memberValuePrototypeError, FormulaParseFormat.Formula, value);
                OnPropertyChanged("MemberValuePrototype");
            }
        }
        
        /// <summary>
        /// Only the value prototype is rewritten, in place through its field; MemberName is not
        /// changed by a refactor here.
        /// </summary>
        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            ChangePrototypeAsNeeded(ref _memberValuePrototype, e);
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);
            // An empty or null name adds an error but checking continues. An empty prototype adds
            // an error and returns, so the placeholder checks are skipped.
            if (MemberName == null || MemberName.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "MemberName is required."));
            }
            if (MemberValuePrototype == null || MemberValuePrototype.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "MemberValuePrototype is required."));
                return;
            }
            // Placeholder names are checked only when the parent is an
            // AddCollectionMemberTemplateDef, and each name not found in the parent's Placeholders
            // adds one error.
            AddCollectionMemberTemplateDef parentDef = Parent as AddCollectionMemberTemplateDef;
            if (parentDef != null)
            {
                PlaceholderExpression pe = new PlaceholderExpression(MemberValuePrototype);
                foreach(string p in pe.PlaceholderNames)
                {
                    if (!parentDef.Placeholders.Contains(p))
                        errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "The placeholder '" + p + "' in the " + MemberName));
                }
            }
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext r = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // The Name flag searches the lower-cased member name and the Expressions flag the
            // lower-cased prototype; each hit adds its flag to the base result.
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                if (MemberName.ToLower().IndexOf(searchText) > -1)
                    r |= RuleTextSearchContext.Name;
            }
            if ((searchMode & RuleTextSearchContext.Expressions) == RuleTextSearchContext.Expressions)
            {
                if (MemberValuePrototype.ToLower().IndexOf(searchText) > -1)
                    r |= RuleTextSearchContext.Expressions;
            }
            return r;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            // Starts from false instead of a base result, so only the name and prototype are
            // compared; the cast throws if editedDef is another type.
            bool modified = false;
            CollectionMemberValueAssignmentDef actual = (CollectionMemberValueAssignmentDef)editedDef;

            if (MemberName != actual.MemberName)
            {
                modified = true;
                AddStandardChangeMessage(messages, "member name", MemberName, actual.MemberName);
            }
            if (MemberValuePrototype != actual.MemberValuePrototype)
            {
                modified = true;
                AddStandardChangeMessage(messages, "member value prototype", MemberValuePrototype, actual.MemberValuePrototype);
            }
            return modified;
        }
        
        /// <summary>
        /// Single-line summary; for example, name Total and prototype X give Name: Total,
        /// Prototype: X.
        /// </summary>
        internal string ToText()
        {
            return string.Format("Name: {0}, Prototype: {1}", MemberName, MemberValuePrototype);
        }
    }
}
