using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks a property that links to another info and says how the link is held.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class LinkPropertyAttribute : Attribute
    {
        public LinkPropertyAttribute(InfoLinkType linkType)
        {
            LinkType = linkType;
        }

        public InfoLinkType LinkType { get; }
    }
}
