/*
 * Minimum-length constraint holding an integer limit, rendered as Length(Field) >= limit, with a
 * display message and change detection on the limit.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class MinimumLengthDef : FieldConstraintDef
    {
        public MinimumLengthDef()
        {
        }

        public MinimumLengthDef(int minimumLength)
            : this()
        {
            // Stored without a range check; the parameterless constructor leaves the limit at 0.
            this._minimumLength = minimumLength;
        }

        protected override string GetBaseExpression()
        {
            // A field Name with limit 5 gives Length(Name) >= 5.
            return String.Format("Length({0}) >= {1}", Field.Name, MinimumLength);
        }

        protected override string DefaultDisplayText
        {
            // Allow true and Not false give values that are as long as or longer than 5
            // characters.
            get { return String.Format("{0} as long as or longer than {1} characters", GetNotMessage(), MinimumLength); }
        }

        public int MinimumLength
        {
            get { return _minimumLength; }
            set { _minimumLength = value; }
        }

        private int _minimumLength;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (MinimumLengthDef)editedDef;

            if (this.MinimumLength != otherDef.MinimumLength)
            {
                foundDifference = true;

                // Both limits are reported as int.ToString text, e.g. a change from 5 to 8.
                this.AddStandardChangeMessage(messages, "value", MinimumLength.ToString(), otherDef.MinimumLength.ToString());
            }

            return foundDifference;
        }
    }
}
