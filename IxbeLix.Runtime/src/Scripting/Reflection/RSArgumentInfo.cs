/*
 * Describes a script argument through its description, the reflected .NET type and the bound
 * entity definition; those two can be set only inside the assembly, and the object always reports
 * itself as an argument.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
    using IxbeLix.Repository;
    using System;
    using System.Reflection;

    [Obfuscation(ApplyToMembers = true)]
    internal sealed class RSArgumentInfo : RSNamedObject
    {
        private Type _reflectedType;
        private EntityDef _boundClassInfo;

        public string Description { get; set; }

        public Type ReflectedType
        {
            get { return _reflectedType; }
            internal set { _reflectedType = value; }
        }

        public EntityDef BoundClassInfo
        {
            get { return _boundClassInfo; }
            internal set { _boundClassInfo = value; }
        }

        public override RSObjectType RSObjectType
        {
            get
            {
                return RSObjectType.Argument;
            }
        }

    }
}
