/*
 * Holds a flat list of directed usage edges, each saying that a left info relates to a right info
 * by an InfoUsageType; DefUsageNetwork indexes this list by both ends so it can walk the edges in
 * either direction.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
    internal class InfoUsageTable
    {
        public List<InfoUsage> AllUsages = new List<InfoUsage>();

        public void AddUsage(IInfo left, InfoUsageType usageType, IInfo right)
        {
            // A null right side is dropped without error, so callers may pass optional references
            // unchecked; a null left side is stored as given.
            if (right == null)
                return;
            AllUsages.Add(new InfoUsage(left, usageType, right));
        }

        /// <summary>
        /// The collection itself must not be null; null elements inside it are skipped by the
        /// single-item overload.
        /// </summary>
        public void AddUsage(IInfo left, InfoUsageType usageType, IEnumerable<IInfo> rightCollection)
        {
            foreach (IInfo right in rightCollection)
                AddUsage(left, usageType, right);
        }
    }

    internal sealed class InfoUsage
    {
        public InfoUsage(IInfo leftInfo, InfoUsageType usageType, IInfo rightInfo)
        {
            this.LeftInfo = leftInfo;
            this.RightInfo = rightInfo;
            this.UsageType = usageType;
        }

        public IInfo LeftInfo { get; private set; }
        public IInfo RightInfo { get; private set; }
        public InfoUsageType UsageType { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} [{1}] {2}", LeftInfo, UsageType, RightInfo);
        }
    }
}
