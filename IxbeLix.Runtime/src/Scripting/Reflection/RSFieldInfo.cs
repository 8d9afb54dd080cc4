/*
 * Describes a field for scripting, with its type, declaring type and reflected FieldInfo, a dotted
 * full name, and a kind that tells constants from ordinary fields.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
    using System;
    using System.Reflection;

    [Obfuscation(ApplyToMembers = true)]
    internal sealed class RSFieldInfo : RSNamedObject
    {
        public Type FieldType { get; set; }
        public Type DeclaringType { get; internal set; }
        public FieldInfo FieldInfo { get; internal set; }

        public string FullName
        {
            get
            {
                return this.GetFullName();
            }
        }

        private string GetFullName()
        {
            string full = string.Empty;
            if (this.DeclaringType != null)
            {
                // Type.Delimiter is '.', so declaring type A.B and field X give A.B.X; without a
                // declaring type the full name is just Name.
                full = this.DeclaringType.FullName + Type.Delimiter;
            }

            return full + this.Name;
        }

        public override RSObjectType RSObjectType
        {
            get
            {
                // IsLiteral is true for const fields; FieldInfo must be set before this is read.
                if (this.FieldInfo.IsLiteral)
                    return RSObjectType.Constant;
                else
                    return RSObjectType.Field;
            }
        }

    }
}
