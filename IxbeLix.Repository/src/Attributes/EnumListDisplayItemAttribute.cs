using System;

namespace IxbeLix.Repository.Attributes
{
    /// <summary>
    /// Marks an enum member to be listed for display, with the name to show for it. Without a
    /// display name the member's own name is shown.
    /// </summary>
    [Serializable, AttributeUsage(AttributeTargets.Field)]
    public class EnumListDisplayItemAttribute : Attribute
    {
        public EnumListDisplayItemAttribute()
        {
        }

        public EnumListDisplayItemAttribute(string displayName)
        {
            this.DisplayName = displayName;
        }

        /// <summary>
        /// The name to show; null when the member's own name is to be shown.
        /// </summary>
        public string DisplayName { get; }
    }
}
