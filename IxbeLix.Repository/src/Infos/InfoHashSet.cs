using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    /// <summary>
    /// Wrapper object around hashset to encapsulate a collection of infos
    /// </summary>
    internal class InfoHashSet : HashSet<int>
    {
        /// <summary>
        /// Identity is the InfoId, so two info objects with the same InfoId count as one member.
        /// </summary>
        public new bool Add(Info info)
        {
            return base.Add(info.InfoId);
        }
    }
}
