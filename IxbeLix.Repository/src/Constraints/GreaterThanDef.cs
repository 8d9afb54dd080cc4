/*
 * Defines a field constraint requiring a field to exceed one value, and builds its rule
 * expression, its display text and a change report against an edited copy. A value given to the
 * constructor is held as it is, while assignments through GreaterThanValue pass through
 * SetStringToInvariantCulture. Every read goes through the getter, which turns the stored object
 * into text first.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    /// <summary>
    /// Constraint that a field exceeds a value.
    /// </summary>
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class GreaterThanDef : FieldConstraintDef
    {
        public GreaterThanDef()
        {
        }

        /// <summary>
        /// Stores the value without the invariant-culture conversion the property setter applies.
        /// </summary>
        public GreaterThanDef(object greaterThanValue)
            : this()
        {
            this._greaterThanValue = greaterThanValue;
        }

        protected override string GetBaseExpression()
        {
            return string.Format("{0} > {1}", base.Field.Name, this.GreaterThanValue);
        }

        protected override string DefaultDisplayText
        {
            get { return String.Format("{0} greater than {1}", GetNotMessage(), GetDisplayMessage(GreaterThanValue)); }
        }

        public object GreaterThanValue
        {
            // ToString runs on whatever object is stored, so a number passed to the constructor is
            // read back as its text; null stays null.
            get { return GetStringFromInvariantCulture(_greaterThanValue == null ? null : _greaterThanValue.ToString()); }
            set { _greaterThanValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _greaterThanValue;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            // The cast requires editedDef to be a GreaterThanDef; any other type throws
            // InvalidCastException.
            var otherDef = (GreaterThanDef)editedDef;

            // Value comparison; equal text in separate instances is not reported as changed.
            if (!object.Equals(this.GreaterThanValue, otherDef.GreaterThanValue))
            {
                foundDifference = true;

                AddStandardChangeMessage(messages, "value", GetDisplayMessage(GreaterThanValue), GetDisplayMessage(otherDef.GreaterThanValue));
            }

            return foundDifference;
        }
    }
}
