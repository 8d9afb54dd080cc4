/*
 * Debug-only attribute, allowed on any target and repeatable, holding a runtime interface name and
 * what it inherits. ToString renders both values, for example RuntimeInterface(Name=A,Inherits=B),
 * with a null value rendered as empty.
 */
using System;

namespace IxbeLix.Repository.Infos
{
    [System.Diagnostics.Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.All, AllowMultiple=true)]
    class Aspect_RuntimeInterfaceAttribute : Attribute
    {
        public string Name { get; set; }

        public string Inherits { get; set; }

        public override string ToString()
        {
            return String.Format("RuntimeInterface(Name={0},Inherits={1})",Name, Inherits);
        }
    }
}
