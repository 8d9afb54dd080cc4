/*
 * Constraint requiring a field's value to be in its field value list, rendered as
 * _IsInFieldValueList(Name); it holds no parameters and overrides no change detection.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class LimitToValueListDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            return String.Format("_IsInFieldValueList({0})", Field.Name);
        }

        protected override string DefaultDisplayText
        {
            get { return String.Format("{0} in the field value list", GetNotMessage()); }
        }
    }
}
