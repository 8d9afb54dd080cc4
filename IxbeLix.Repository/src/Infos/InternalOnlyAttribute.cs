using System;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Marks an info property that is for use inside the build only and is not exposed on the info's
    /// interface.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class InternalOnlyAttribute : Attribute
    {
    }
}
