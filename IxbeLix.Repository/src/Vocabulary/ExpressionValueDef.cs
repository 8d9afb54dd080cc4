/*
 * Stores a placeholder value given as a formula expression, together with separate display text.
 * ExpressionText does not simply return a stored string. Reads and writes go through
 * GetSyntaxInvariant and SetSyntaxInvariant with the Formula parse format, and they share
 * _expressionError between them. Validation, search and change detection all read through that
 * property, so they see the text as the getter returns it. DisplayName is always empty;
 * DisplayText is what search matches under the DisplayName flag.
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
    public class ExpressionValueDef : PlaceholderValueDef
    {
        private string _displayText;
        private string _expressionText;
        /// <summary>
        /// Passed by reference alongside _expressionText to the syntax helpers; no other code here
        /// reads or writes it.
        /// </summary>
        private bool _expressionError;

        public ExpressionValueDef()
            : this(String.Empty, String.Empty)
        {
        }

        public ExpressionValueDef(string displayText, string expressionText)
        {
            _displayText = displayText;
            _expressionText = expressionText;
        }

        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (_displayText != value)
                {
                    _displayText = value;
                    OnPropertyChanged("DisplayText");
                }
            }
        }

        public string ExpressionText
        {
            // Both fields go by ref, so the base helper may change the stored text or the error
            // flag while producing the result.
            get { return GetSyntaxInvariant(ref _expressionText, ref _expressionError, FormulaParseFormat.Formula); }
            // Unlike the other setters, this raises PropertyChanged on every assignment, even when
            // the value is the same.
            set { SetSyntaxInvariant(ref _expressionText, ref _expressionError, FormulaParseFormat.Formula, value); OnPropertyChanged("ExpressionText"); }
        }

        internal override void CheckForValidationErrors(List<CompileError> errors)
        {
            base.CheckForValidationErrors(errors);

            // The two checks are independent, so a default-constructed instance with two empty
            // strings yields two errors.
            if (DisplayText == null || DisplayText.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "DisplayText is required."));
            }

            if(ExpressionText == null || ExpressionText.Length == 0)
            {
                errors.Add(RepositoryValidationErrors.AdhocErrorMessage(this, "ExpressionText is required."));
            }
        }

        [return: SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "searchMode is never null, the switch statement will throw ArgumentNullException if it is null")]
        public override RuleTextSearchContext ContainsText(RuleTextSearchContext searchMode, string searchText, bool recurseIntoChildren)
        {
            RuleTextSearchContext result = base.ContainsText(searchMode, searchText, recurseIntoChildren);
            // Each flag is tested on its own, so a search requesting both DisplayName and Name can
            // set both bits in the result.
            if ((searchMode & RuleTextSearchContext.DisplayName) == RuleTextSearchContext.DisplayName)
            {
                if (DisplayText.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.DisplayName;
            }
            if ((searchMode & RuleTextSearchContext.Name) == RuleTextSearchContext.Name)
            {
                // The expression text is matched under the Name flag, lowercased while searchText
                // is not.
                if (ExpressionText.ToLower().IndexOf(searchText) > -1) result |= RuleTextSearchContext.Name;
            }
            return result;
        }

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            var result = false;
            ExpressionValueDef editedDefAsConcreteType = (ExpressionValueDef)editedDef;

            if (DisplayText != editedDefAsConcreteType.DisplayText)
            {
                result = true;
                AddStandardChangeMessage(messages, "display text", DisplayText, editedDefAsConcreteType.DisplayText);
            }

            // Compared through the getter on both sides, so each text passes through
            // GetSyntaxInvariant before comparison.
            if (ExpressionText != editedDefAsConcreteType.ExpressionText)
            {
                result = true;
                AddStandardChangeMessage(messages, "expression text", ExpressionText, editedDefAsConcreteType.ExpressionText);
            }

            return result;
        }

        public override PlaceholderValueDefType PlaceholderValueDefType { get { return PlaceholderValueDefType.Expression; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public override RuleFunctionDataType RuleFunctionDataType
        {
            // Rule functions see this value as an Expression, the same as a literal value.
            get { return RuleFunctionDataType.Expression; }
        }

        /// <summary>
        /// Always empty, unlike DisplayText.
        /// </summary>
        public override string DisplayName { get { return string.Empty; } }
    }
}
