/*
 * Defines a field constraint requiring a field to be below one value, and builds its rule
 * expression, its display text and a change report against an edited copy, each from the value
 * read through LessThanValue.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    /// <summary>
    /// Constraint that a field is below a value.
    /// </summary>
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class LessThanDef : FieldConstraintDef
    {
        public LessThanDef()
        {
        }

        /// <summary>
        /// Skips the setter's invariant-culture conversion, unlike assigning LessThanValue.
        /// </summary>
        public LessThanDef(object lessThanValue)
            : this()
        {
            this._lessThanValue = lessThanValue;
        }

        protected override string GetBaseExpression()
        {
            // With field Age and value 18 the expression is "Age < 18"; null prints as nothing
            // after the operator.
            return String.Format("{0} < {1}", Field.Name, LessThanValue);
        }

        protected override string DefaultDisplayText
        {
            get { return String.Format("{0} less than {1}", GetNotMessage(), GetDisplayMessage(LessThanValue)); }
        }

        public object LessThanValue
        {
            get { return GetStringFromInvariantCulture(_lessThanValue == null ? null : _lessThanValue.ToString()); }
            // Any non-null object is reduced to its ToString text before
            // SetStringToInvariantCulture sees it; null is passed through as null.
            set { _lessThanValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _lessThanValue;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            // Throws InvalidCastException if editedDef is not a LessThanDef. Returns false when
            // both values read the same, including when both are null.
            var otherDef = (LessThanDef)editedDef;

            // Value comparison; equal text in separate instances counts as the same.
            if (!object.Equals(this.LessThanValue, otherDef.LessThanValue))
            {
                foundDifference = true;

                this.AddStandardChangeMessage(messages, "value", GetDisplayMessage(this.LessThanValue), GetDisplayMessage(otherDef.LessThanValue));
            }

            return foundDifference;
        }
    }
}
