using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Says whether editors show the marked member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Field)]
    internal sealed class EditorVisibleAttribute : Attribute
    {
        public EditorVisibleAttribute(EditorVisibleType visibility)
        {
            Visibility = visibility;
        }

        public EditorVisibleType Visibility { get; }
    }
}
