/*
 * Defines a field constraint requiring a field to be at least one value. GetBaseExpression,
 * DefaultDisplayText and FindModifiedDifferences all read GreaterThanOrEqualValue, so each sees
 * the text form the getter produces rather than the raw stored object.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    /// <summary>
    /// Constraint that a field is at least a value.
    /// </summary>
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class GreaterThanOrEqualDef : FieldConstraintDef
    {
        public GreaterThanOrEqualDef()
        {
        }

        /// <summary>
        /// Stores the value directly, skipping the setter's invariant-culture conversion.
        /// </summary>
        public GreaterThanOrEqualDef(object greaterThanOrEqualValue)
        {
            this._greaterThanOrEqualValue = greaterThanOrEqualValue;
        }
        
        protected override string GetBaseExpression()
        {
            // For a field Score and value 10 this yields "Score >= 10"; a null value leaves the
            // right side empty.
            return string.Format("{0} >= {1}", Field.Name, GreaterThanOrEqualValue);
        }

        protected override string DefaultDisplayText
        {
            // The result of GetNotMessage leads the text, ahead of "greater than or equal to" and
            // the displayed value.
            get { return String.Format("{0} greater than or equal to {1}", GetNotMessage(), GetDisplayMessage(GreaterThanOrEqualValue)); }
        }

        public object GreaterThanOrEqualValue
        {
            get { return GetStringFromInvariantCulture(_greaterThanOrEqualValue == null ? null : _greaterThanOrEqualValue.ToString()); }
            set { _greaterThanOrEqualValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _greaterThanOrEqualValue;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            // editedDef must be a GreaterThanOrEqualDef, or the cast throws InvalidCastException.
            // The method returns true and adds one change message only when the two values differ.
            var otherDef = (GreaterThanOrEqualDef)editedDef;

            // Value comparison; equal text in separate instances counts as the same.
            if (!object.Equals(this.GreaterThanOrEqualValue, otherDef.GreaterThanOrEqualValue))
            {
                foundDifference = true;
                AddStandardChangeMessage(messages, "value", GetDisplayMessage(GreaterThanOrEqualValue), GetDisplayMessage(otherDef.GreaterThanOrEqualValue));
            }

            return foundDifference;
        }
    }
}
