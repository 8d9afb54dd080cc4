/*
 * Lets a field carry a paired Type, given to the constructor and kept in a public, settable field.
 */
using System;

namespace IxbeLix.Repository.Attributes
{
    [Serializable, AttributeUsageAttribute(AttributeTargets.Field)]
    public class EnumTypeEquivalentAttribute : Attribute
    {
        public Type TypeEquivalent;

        public EnumTypeEquivalentAttribute(Type typeEquivalent)
        {
            this.TypeEquivalent = typeEquivalent;
        }
    }
}
