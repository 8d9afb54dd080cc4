/*
 * Placeholder value holding a literal string. The string is required, is searched under the Name
 * flag and is compared to produce change messages. It reports the Expression rule function data
 * type and an empty DisplayName.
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
    public class LiteralValueDef : PlaceholderValueDef
    {
        /// <summary>
        /// Starts as the empty string from the default constructor, which validation reports as
        /// missing.
        /// </summary>
        private string _value;

        public LiteralValueDef()
            : this(String.Empty)
        {
        }

        public LiteralValueDef(string value)
        {
            _value = value;
        }

        public string Value
        {
            get { return _value; }
            set
            {
                if (_value != value)
                {
                    _value = value;
                    OnPropertyChanged("Value");
                }
            }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // Null and empty both fail, but " " has length 1 and is accepted.
            if (Value == null || Value.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "Value is required."));
            }
        }

        [return: SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "searchMode is never null, the switch statement will throw ArgumentNullException if it is null")]
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // Only the stored value is lowercased, so a literal "Yes" is found by "yes" or
                // "es" but not by "Yes".
                if (Value.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            }
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            LiteralValueDef editedDefAsConcreteType = (LiteralValueDef)editedDef;

            // Ordinal comparison, so a change of case alone, such as "yes" to "Yes", produces a
            // change message.
            if (Value != editedDefAsConcreteType.Value)
            {
                result = true;
                AddStandardChangeMessage(messages, "value", Value, editedDefAsConcreteType.Value);
            }

            return result;
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.Literal; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType
        {
            // Rule functions treat a literal the same as an expression value.
            get { return RuleFunctionDataType.Expression; }
        }

        /// <summary>
        /// Always empty; the literal itself is not used as a display name.
        /// </summary>
        public override string DisplayName { get { return string.Empty; } }
    }
}
