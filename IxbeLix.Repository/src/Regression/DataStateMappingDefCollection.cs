/*
 * Holds a test's argument-to-data-state mappings, which can be looked up by argument name. A
 * Container assigned to the collection is pushed to every member. Each member in turn re-points
 * its data state to the suite's root data folder. Members added in any way that reports new items
 * get this collection as Parent and inherit its Container.
 */
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Regression
{
    [DebuggerDisplay("{GetType().Name}: Count = {Count}")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema/Regression")]
    public sealed class DataStateMappingDefCollection : DefCollectionBase<DataStateMappingDef>
    {
        public DataStateMappingDef RootMapping
        {
            // Returns null when no mapping carries the root name.
            get { return Find(DataStateMappingDef.RootMappingName); }
        }

        /// <summary>
        /// A linear scan that returns the first match, so with duplicate names the earliest mapping
        /// wins. It returns null when nothing matches.
        /// </summary>
        public DataStateMappingDef Find(string argumentName)
        {
            foreach (var mapping in Items)
            {
                if (mapping.ArgumentName == argumentName)
                {
                    return mapping;
                }
            }
            return null;
        }

        [XmlIgnore]
        public override IDef Container
        {
            get { return _container; }
            // The value is stored before the members are visited, so each member's Container
            // setter sees the new collection state.
            set
            {
                _container = value;
                foreach (var member in this)
                {
                    member.Container = value;
                }
            }
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // Unlike the data state collection, this handles any action that carries new items,
            // including Replace and Move, not just Add.
            if (e.NewItems != null)
            {
                foreach (DataStateMappingDef def in e.NewItems)
                {
                    def.Parent = this;
                    def.Container = Container;
                }
            }
            base.OnCollectionChanged(e);
        }

        protected override DataStateMappingDef GetNullReturnValue()
        {
            return null;
        }

        internal DataStateMappingDefCollection Clone()
        {
            DataStateMappingDefCollection clone = new DataStateMappingDefCollection();
            foreach (var member in Items)
            {
                // Unlike the other collections' clones, this goes through Add, so the clones get
                // Parent, Container and event hookup.
                clone.Add(member.Clone());
            }
            return clone;
        }

        internal bool IsEquivalentTo(DataStateMappingDefCollection def)
        {
            if (Items.Count == def.Items.Count)
            {
                DataStateMappingDef[] members = Items.ToArray();

                int length = Items.Count;
                DataStateMappingDef[] otherMembers = def.Items.ToArray();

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
