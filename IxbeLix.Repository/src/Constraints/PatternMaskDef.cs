/*
 * Pattern constraint holding a quoted mask, rendered as an IsRegexMatch call on the field, with
 * display text and change detection on the mask text.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class PatternMaskDef : FieldConstraintDef
    {
        public PatternMaskDef()
        {
        }

        public PatternMaskDef(string patternMask)
            : this()
        {
            // Wraps the mask in quotes unless it both starts and ends with one: abc becomes "abc",
            // and a mask that starts but does not end with a quote is wrapped again. A null mask
            // throws here, and the PatternMask setter adds no quotes.
            if (!patternMask.StartsWith("\"") || !patternMask.EndsWith("\""))
            {
                patternMask = String.Format("\"{0}\"", patternMask);
            }
            this._mask = patternMask;
        }

        protected override string GetBaseExpression()
        {
            string listSeparator = CultureUtility.GetListSeparator();
            // Format slots are swapped so the field comes first: field Code with mask "A*" and
            // separator ; gives IsRegexMatch(Code; "A*"). Commas inside the mask are kept, because
            // only the format string is changed.
            return String.Format("IsRegexMatch({1}, {0})".Replace(",", listSeparator), PatternMask, Field.Name); 
        }

        protected override string DefaultDisplayText
        {
            get { return GetNotMessage() + " matching pattern " + PatternMask; }
        }

        public string PatternMask
        {
            get { return this._mask; }
            set { this._mask = value; }
        }

        private string _mask;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (PatternMaskDef)editedDef;

            // Ordinal string comparison, so a change in letter case or in the quotes counts as a
            // difference.
            if ((this.PatternMask != otherDef.PatternMask))
            {
                foundDifference = true;
                AddStandardChangeMessage(messages, "value", this.PatternMask, otherDef.PatternMask);
            }

            return foundDifference;
        }
    }
}
