/*
 * Constraint on the digits after the decimal point of a numeric field, rendered as
 * NumFracDigits(Field) <= count. Only a parameterless constructor exists, so the count starts at 0
 * until set.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class NumberOfFractionDigitsDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            // A field Price with count 2 gives NumFracDigits(Price) <= 2.
            return String.Format("NumFracDigits({0}) <= {1}", Field.Name, NumberOfFractionDigits);
        }

        protected override string DefaultDisplayText
        {
            // Allow true and Not false give values that are numbers containing 2 digits or less
            // after the decimal point.
            get { return String.Format("{0} numbers containing {1} digits or less after the decimal point", GetNotMessage(), NumberOfFractionDigits); }
        }

        public int NumberOfFractionDigits
        {
            get { return _numberOfFractionDigits; }
            set { _numberOfFractionDigits = value; }
        }

        private int _numberOfFractionDigits;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (NumberOfFractionDigitsDef)editedDef;

            // Plain int comparison; any change in the count is reported.
            if (this.NumberOfFractionDigits != otherDef.NumberOfFractionDigits)
            {
                foundDifference = true;
                AddStandardChangeMessage(messages, "value", NumberOfFractionDigits.ToString(), otherDef.NumberOfFractionDigits.ToString());
            }

            return foundDifference;
        }
    }
}
