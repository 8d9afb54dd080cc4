/*
 * Empty-value constraint rendered as Field = null, e.g. Name = null, with display text ending in
 * empty.
 */
using System;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Constraints
{
    [Serializable()]
    [XmlType(Namespace=RuleRepositorySchemaDef.Namespace)]
    public class NotNullDef : FieldConstraintDef
    {
        protected override string GetBaseExpression()
        {
            return String.Format("{0} = null", Field.Name); 
        }

        protected override string DefaultDisplayText
        {
            get { return string.Format("{0} empty", GetNotMessage()); }
        }

        /// <summary>
        /// Overrides the base default of false; no other constraint here reports true.
        /// </summary>
        public override bool CheckNulls
        {
            get
            {
                return true;
            }
        }
    }
}
