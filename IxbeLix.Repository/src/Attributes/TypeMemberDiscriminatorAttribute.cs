/*
 * Tags a method, property, field or event with one MemberDiscriminator value, which the
 * constructor sets and the public setter can change later.
 */
using System;
using System.Reflection;

namespace IxbeLix.Repository.Attributes
{
    /// <summary>
    /// A member can carry at most one of these, and Inherited lets overriding members report it
    /// too.
    /// </summary>
    [Obfuscation, AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event, AllowMultiple = false, Inherited = true)]
    internal class TypeMemberDiscriminatorAttribute : Attribute
    {
        public TypeMemberDiscriminatorAttribute(MemberDiscriminator discriminator)
        {
            this.Discriminator = discriminator;
        }

        public MemberDiscriminator Discriminator { get; set; }
    }
}
