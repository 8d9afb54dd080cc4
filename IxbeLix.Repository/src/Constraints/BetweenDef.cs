/*
 * Defines a range constraint on a field, rendering it as an IsBetween expression and a readable
 * message, and reporting changes to either bound when compared with an edited copy.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Annotations;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class BetweenDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            var listSeparator = CultureUtility.GetListSeparator();
            // The comma in the format string is swapped for the culture's list separator before
            // formatting, so commas inside the values stay untouched; with separator ; and bounds
            // 18 and 65 on Age this gives IsBetween(Age; 18; 65).
            return String.Format("IsBetween({0}, {1}, {2})".Replace(",", listSeparator), Field.Name, FirstValue, SecondValue);
        }

        protected override string DefaultDisplayText
        {
            // With Allow true and Not false this reads values that are between 18 and 65; a null
            // bound shows as (empty).
            get { return GetNotMessage() + " between " + GetDisplayMessage(FirstValue) + " and " + GetDisplayMessage(SecondValue); }
        }

        [CanBeNull]
        public object FirstValue
        {
            // Each bound is reduced to its ToString text before passing through
            // SetStringToInvariantCulture, and read back through GetStringFromInvariantCulture;
            // null stays null.
            get { return GetStringFromInvariantCulture(_firstValue == null ? null : _firstValue.ToString()); }
            set { _firstValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        [CanBeNull]
        public object SecondValue
        {
            get { return GetStringFromInvariantCulture(_secondValue == null ? null : _secondValue.ToString()); }
            set { _secondValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _firstValue;
        private object _secondValue;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (BetweenDef)editedDef;

            // Both values are objects, so they are compared with object.Equals to compare text rather
            // than references.
            if (!object.Equals(FirstValue, otherDef.FirstValue))
            {
                foundDifference = true;
                AddStandardChangeMessage(messages, "first value", GetDisplayMessage(FirstValue), GetDisplayMessage(otherDef.FirstValue));
            }

            if (!object.Equals(SecondValue, otherDef.SecondValue))
            {
                foundDifference = true;
                AddStandardChangeMessage(messages, "second value", GetDisplayMessage(SecondValue), GetDisplayMessage(otherDef.SecondValue));
            }

            return foundDifference;
        }
    }
}
