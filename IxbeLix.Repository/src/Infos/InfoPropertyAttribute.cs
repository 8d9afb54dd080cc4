using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks a property as part of an info's data, optionally with the kind of info it holds.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class InfoPropertyAttribute : Attribute
    {
        public InfoPropertyAttribute()
        {
        }

        public InfoPropertyAttribute(InfoType infoType)
        {
            InfoType = infoType;
        }

        /// <summary>
        /// Null when the property does not say which kind it holds.
        /// </summary>
        public InfoType? InfoType { get; }
    }
}
