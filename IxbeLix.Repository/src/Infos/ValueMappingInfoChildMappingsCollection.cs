/*
 * Provides a ValueMappingInfo's editable child mapping collection and the read-only wrapper it
 * hands out, rebuilding that wrapper lazily after changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyValueMappingInfoChildMappingsCollection : ReadOnlyInfoCollection<IValueMappingInfo>, IValueMappingInfoChildMappingsCollection
    {
        internal ReadOnlyValueMappingInfoChildMappingsCollection(List<IValueMappingInfo> inner)
            : base(inner)
        {
        }
    }

    internal class ValueMappingInfoChildMappingsCollection : InfoCollection<ValueMappingInfo, IValueMappingInfo>
    {
        private ReadOnlyValueMappingInfoChildMappingsCollection _readOnlyCopy;

        public ValueMappingInfo ValueMappingInfo
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads Provider from the parent, so the parent's provider must already be set.
        /// </summary>
        public ValueMappingInfoChildMappingsCollection(ValueMappingInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ValueMappingInfo = parentInfo;
        }

        public ReadOnlyValueMappingInfoChildMappingsCollection ReadOnly
        {
            get
            {
                // The wrapper is built on first access and reused until the next change clears it.
                return _readOnlyCopy ?? (_readOnlyCopy = 
                    new ReadOnlyValueMappingInfoChildMappingsCollection(base.ToReadOnlyList()));
            }
        }

        /// <summary>
        /// Any change event, including a removal, sets the parent's ChildMappings_HasMembers to
        /// true and drops the cached wrapper.
        /// </summary>
        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            ValueMappingInfo.ChildMappings_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
