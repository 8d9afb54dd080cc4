/*
 * Upper-bound constraint rendering Field <= value, with a display message and change detection on
 * the bound value.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class LessThanOrEqualDef : FieldConstraintDef
    {
        public LessThanOrEqualDef()
        {
        }

        public LessThanOrEqualDef(object lessThanOrEqualValue)
            : this()
        {
            // Stores the value as given, without the ToString and SetStringToInvariantCulture step
            // the property setter applies; the getter still reduces it to ToString text.
            this._lessThanOrEqualValue = lessThanOrEqualValue;
        }

        protected override string GetBaseExpression()
        {
            // No list separator is involved here: a field Amount with bound 100 gives Amount <=
            // 100.
            return String.Format("{0} <= {1}", Field.Name, LessThanOrEqualValue);
        }

        protected override string DefaultDisplayText
        {
            // Allow true and Not false give values that are less than or equal to 100.
            get { return String.Format("{0} less than or equal to {1}", GetNotMessage(), GetDisplayMessage(LessThanOrEqualValue)); }
        }

        public object LessThanOrEqualValue
        {
            get { return GetStringFromInvariantCulture(_lessThanOrEqualValue == null ? null : _lessThanOrEqualValue.ToString()); }
            // Same conversion as the bounds of BetweenDef: ToString text through
            // SetStringToInvariantCulture, with null kept as null.
            set { _lessThanOrEqualValue = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _lessThanOrEqualValue;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (LessThanOrEqualDef)editedDef;

            // Value comparison; equal text held in separate instances is not reported as a change.
            if (!Object.Equals(this.LessThanOrEqualValue, otherDef.LessThanOrEqualValue))
            {
                foundDifference = true;

                this.AddStandardChangeMessage(messages, "value", GetDisplayMessage(this.LessThanOrEqualValue), GetDisplayMessage(otherDef.LessThanOrEqualValue));
            }

            return foundDifference;
        }
    }
}
