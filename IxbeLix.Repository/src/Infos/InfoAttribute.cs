using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks an info class with the interface it is exposed through, or with its kind.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class InfoAttribute : Attribute
    {
        public InfoAttribute(Type interfaceType)
        {
            InterfaceType = interfaceType;
        }

        public InfoAttribute(InfoType infoType)
        {
            InfoType = infoType;
        }

        public Type InterfaceType { get; }

        public InfoType InfoType { get; }
    }
}
