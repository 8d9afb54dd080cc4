/*
 * Defines a field constraint requiring a field to equal a single value, held in a private object
 * field and read back as text through the culture helpers. The rule expression, the display text
 * and the change comparison all read Value through its getter, so each sees the same converted
 * text rather than the raw stored object.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    /// <summary>
    /// Constraint that a field equals one value.
    /// </summary>
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class EqualsDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            // A null Value formats as an empty string, so a field named Age with value 5 gives
            // "Age = 5", and with null gives "Age = ".
            return String.Format("{0} = {1}", Field.Name, Value);
        }

        protected override string DefaultDisplayText
        {
            get { return String.Format("{0} equal to {1}", GetNotMessage(), GetDisplayMessage(Value)); }
        }

        public object Value
        {
            get { return GetStringFromInvariantCulture(_value == null ? null : _value.ToString()); }
            set { _value = SetStringToInvariantCulture(value == null ? null : value.ToString()); }
        }

        private object _value;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (EqualsDef)editedDef;

            // Value comparison of objects; equal text held in separate string instances is not
            // reported as changed.
            if (!object.Equals(this.Value, otherDef.Value))
            {
                foundDifference = true;

                this.AddStandardChangeMessage(messages, "value", GetDisplayMessage(this.Value), GetDisplayMessage(otherDef.Value));
            }

            return foundDifference;
        }
    }
}
