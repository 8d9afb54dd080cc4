/*
 * A placeholder choice that names a category. It holds one category name and raises a property
 * change only when the name really changes. Validation reports an error when the name is null or
 * empty. A search adds the Name flag to the base result when the lowercased name contains the
 * search text. Compared with an edited copy, it adds one change message if the names differ. Its
 * kind is Category and its rule function data type is Any.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using IxbeLix.Repository.Differences;
using IxbeLix.Repository.Lexicon;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Vocabulary
{
    [Serializable]
    [XmlType(Namespace = RuleRepositorySchemaDef.Namespace)]
    public class CategoryValueDef : PlaceholderValueDef
    {
        private string _categoryName;

        /// <summary>
        /// Parameterless constructor for the serializer; the empty name fails validation until set.
        /// </summary>
        public CategoryValueDef()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Stores the name as given with no check, so null or empty is accepted here and is caught
        /// only by validation.
        /// </summary>
        public CategoryValueDef(string categoryName)
        {
            _categoryName = categoryName;
        }

        public string CategoryName
        {
            get { return _categoryName; }
            set
            {
                // Uses plain string comparison: assigning the same text raises no notification,
                // while a change of case alone does.
                if (_categoryName != value)
                {
                    _categoryName = value;
                    OnPropertyChanged("CategoryName");
                }
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // Null and empty both fail; a name made only of spaces has a length above zero and
            // passes.
            if (CategoryName == null || CategoryName.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "CategoryName is required."));
            }
        }

        [return: SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "searchMode is never null, the switch statement will throw ArgumentNullException if it is null")]
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // Only the category name is lowercased, so a search text with capitals does not match.
            // A null name throws.
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // Any position counts: the search text "ab" matches the name "Lab" because "lab"
                // contains it.
                if (CategoryName.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            }
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            // The cast assumes the edited def is also a CategoryValueDef; any other type throws
            // InvalidCastException.
            CategoryValueDef editedDefAsConcreteType = (CategoryValueDef)editedDef;

            if (CategoryName != editedDefAsConcreteType.CategoryName)
            {
                result = true;
                AddStandardChangeMessage(messages, "category name", CategoryName, editedDefAsConcreteType.CategoryName);
            }

            return result;
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.Category; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType { get { return RuleFunctionDataType.Any; } }

        /// <summary>
        /// Empty display name; callers must not rely on it to label this choice.
        /// </summary>
        public override string DisplayName { get { return string.Empty; } }
    }
}
