/*
 * Constraint on the total digit count of a numeric field, rendered as NumDigits(Field) <= count,
 * with a display message and change detection on the count.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class NumberOfDigitsDef : FieldConstraintDef
    {
        public NumberOfDigitsDef()
        {
        }

        public NumberOfDigitsDef(int numberOfDigits)
            : this()
        {
            // Stored without a range check; the parameterless constructor leaves the count at 0.
            this._numberOfDigits = numberOfDigits;
        }

        protected override string GetBaseExpression()
        {
            // A field Price with count 5 gives NumDigits(Price) <= 5.
            return String.Format("NumDigits({0}) <= {1}", Field.Name, NumberOfDigits);
        }

        protected override string DefaultDisplayText
        {
            // Allow true and Not false give values that are numbers containing 5 digits or less.
            get { return String.Format("{0} numbers containing {1} digits or less", GetNotMessage(), NumberOfDigits); }
        }

        public int NumberOfDigits
        {
            get { return _numberOfDigits; }
            set { _numberOfDigits = value; }
        }

        private int _numberOfDigits;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (NumberOfDigitsDef)editedDef;

            if (this.NumberOfDigits != otherDef.NumberOfDigits)
            {
                foundDifference = true;
                // The change message shows both counts as int.ToString text, e.g. 5 and 7.
                AddStandardChangeMessage(messages, "value", NumberOfDigits.ToString(), otherDef.NumberOfDigits.ToString());
            }

            return foundDifference;
        }
    }
}
