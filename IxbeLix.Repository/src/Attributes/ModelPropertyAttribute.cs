using System;
using System.ComponentModel;

namespace IxbeLix.Repository.Attributes
{
    /// <summary>
    /// Used *only* for Vocab members, to differentiate declared members from derived members.
    /// By the time the def is saved, all [Model Property]s implicitly become paired with
    /// explicit [Name] and [Friendly Name].
    /// </summary>
    [Serializable, EditorBrowsable(EditorBrowsableState.Never), AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ModelPropertyAttribute : Attribute
    {
        /// <summary>
        /// A marker with no data; only its presence on a member matters.
        /// </summary>
        public ModelPropertyAttribute()
        { }
    }
}
