/*
 * Holds the data states of a suite. It gives each newly added state this collection as Parent and
 * the collection's Container as its Container. It also supplies deep cloning and positional
 * equivalence checks that use DataStateDef's own Clone and IsEquivalentTo.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [DebuggerDisplay("{GetType().Name}: Count = {Count}")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class DataStateDefCollection : DefCollectionBase<DataStateDef>
    {
        protected override DataStateDef GetNullReturnValue()
        {
            return null;
        }

        /// <summary>
        /// Only the Add action assigns Parent and Container here. The base call still subscribes to
        /// the new items' bubbling events and raises CollectionChanged.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (DataStateDef def in e.NewItems)
                {
                    def.Parent = this;
                    def.Container = Container;
                }
            }
            base.OnCollectionChanged(e);
        }

        /// <summary>
        /// Clones go in through Items, so the per-item Parent and Container assignment above does
        /// not run for them.
        /// </summary>
        internal DataStateDefCollection Clone()
        {
            DataStateDefCollection clone = new DataStateDefCollection();

            foreach (DataStateDef dataStateDef in Items)
            {
              clone.Items.Add(dataStateDef.Clone());  
            }
            return clone;
        }

        internal bool IsEquivalentTo(DataStateDefCollection def)
        {
            if (Items.Count == def.Items.Count)
            {
                DataStateDef[] members = Items.ToArray();

                int length = Items.Count;
                DataStateDef[] otherMembers = def.Items.ToArray();

                for (int i = 0; i < length; i++)
                {
                    if (!members[i].IsEquivalentTo(otherMembers[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
    }
}
