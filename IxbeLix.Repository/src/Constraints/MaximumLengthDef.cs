/*
 * Maximum-length constraint holding an integer limit, rendered as Length(Field) <= limit, with a
 * display message and change detection on the limit.
 */
using System;
using System.Xml.Serialization;
using IxbeLix.Repository.Differences;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class MaximumLengthDef : FieldConstraintDef
    {
        public MaximumLengthDef()
        {
        }

        public MaximumLengthDef(int maximumLength)
            : this()
        {
            // No range check: zero or negative limits are stored and rendered as given.
            this._maximumLength = maximumLength;
        }

        protected override string GetBaseExpression()
        {
            // A field Name with limit 50 gives Length(Name) <= 50; with Not set, GetExpression
            // wraps it as Not(Length(Name) <= 50).
            return String.Format("Length({0}) <= {1}", Field.Name, MaximumLength);
        }

        protected override string DefaultDisplayText
        {
            // Allow true and Not false give values that are as short as or shorter than 50
            // characters.
            get { return String.Format("{0} as short as or shorter than {1} characters", GetNotMessage(), MaximumLength); }
        }

        public int MaximumLength
        {
            get { return _maximumLength; }
            set { _maximumLength = value; }
        }

        private int _maximumLength;

        protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages)
        {
            bool foundDifference = false;

            var otherDef = (MaximumLengthDef)editedDef;

            if (this.MaximumLength != otherDef.MaximumLength)
            {
                foundDifference = true;

                AddStandardChangeMessage(messages, "value", MaximumLength.ToString(), otherDef.MaximumLength.ToString());
            }

            return foundDifference;
        }
    }
}
