/*
 * Placeholder value that points at a value list by name, with a flag that says whether the list's
 * values are treated as expressions. The name is validated, searched, compared and kept up to date
 * when a ValueListDef is renamed. DisplayName is the display text of DataType.List rather than the
 * list name. Rule functions see this value as a DataElement.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Repository.Differences;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class ListValueDef : PlaceholderValueDef
    {
        /// <summary>
        /// A name, not a reference; an empty string from the default constructor fails validation.
        /// </summary>
        private string _listName;
        /// <summary>
        /// Stored and raised through PropertyChanged, but validation, search and change detection
        /// here do not read it.
        /// </summary>
        private bool _treatValuesAsExpressions;

        public ListValueDef()
            : this(String.Empty, false)
        {
        }

        public ListValueDef(string listName, bool treatValuesAsExpressions)
        {
            _listName = listName;
            _treatValuesAsExpressions = treatValuesAsExpressions;
        }

        public string ListName
        {
            get { return _listName; }
            set
            {
                if (_listName != value)
                {
                    _listName = value;
                    OnPropertyChanged("ListName");
                }
            }
        }

        public bool TreatValuesAsExpressions
        {
            get { return _treatValuesAsExpressions; }
            set
            {
                // Notifies only on an actual change of the flag.
                if (_treatValuesAsExpressions != value)
                {
                    _treatValuesAsExpressions = value;
                    OnPropertyChanged("TreatValuesAsExpressions");
                }
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // Null or empty fails; whitespace-only passes.
            if (ListName == null || ListName.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "ListName is required."));
            }
        }

        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // The list name is lowercased and searchText is used as given, so "Colors" is
                // found by "col" but not by "Col".
                if (ListName.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            }
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            ListValueDef editedDefAsConcreteType = (ListValueDef)editedDef;

            // Only the list name is compared, so a change to TreatValuesAsExpressions alone
            // returns false and adds no message.
            if (ListName != editedDefAsConcreteType.ListName)
            {
                result = true;
                AddStandardChangeMessage(messages, "list name", ListName, editedDefAsConcreteType.ListName);
            }

            return result;
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.List; } }

        internal override void HandleRuleRefactor(RuleRefactorEventArgs e)
        {
            switch(e.RefactorType)
            {
                case RuleRefactorType.DefRenaming:
                    var args = (DefNameRefactorEventArgs)e;
                    // Reacts only to renames of ValueListDef instances whose old name equals the
                    // stored one exactly; renames of other def types with the same name are
                    // ignored.
                    if(args.Def is ValueLists.ValueListDef &&
                        args.OldName == ListName)
                    {
                        ListName = args.NewName;
                    }
                    break;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType
        {
            get { return RuleFunctionDataType.DataElement; }
        }

        /// <summary>
        /// Every list placeholder shows the same generic text, whichever list it names.
        /// </summary>
        public override string DisplayName { get { return DataType.List.GetDisplayText(); } }
    }
}
