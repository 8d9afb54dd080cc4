/*
 * Whitespace constraint rendered as HasWhitespace(Field), e.g. HasWhitespace(Name), whose message
 * describes leading, trailing or duplicate spaces; it holds no parameters.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class WhiteSpaceDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            return string.Format("HasWhitespace({0})", Field.Name); 
        }

        protected override string DefaultDisplayText
        {
            get { return string.Format("{0} leading with spaces, trailing with spaces, or containing duplicate spaces", GetNotMessage()); }
        }
    }
}
