/*
 * Library descriptor that adds a Guid to the inherited object information.
 */
namespace IxbeLix.Runtime.Scripting.Reflection
{
    using System;
    using System.Reflection;

    [Obfuscation(ApplyToMembers = true)]
    internal sealed class RSLibraryInfo : RSObjectInfo
    {
        public Guid Guid { get; set; }
    }
}
