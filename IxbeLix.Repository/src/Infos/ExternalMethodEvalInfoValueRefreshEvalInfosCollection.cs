using System.ComponentModel;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	/// <summary>
	/// This class exists to override the instantiation of the InfoCollection class to 
	/// simultaneously deal with notifications and trick the compiler into thinking this
	/// is a CLS-style property as opposed to being handled as a regular collection property,
	/// which doesn't have any qualms about 'virtualized' collections being null.
	/// </summary>
	internal class ReadOnlyExternalMethodEvalInfoValueRefreshEvalInfosCollection : ReadOnlyInfoCollection<IEvalInfo>, IExternalMethodEvalInfoValueRefreshEvalInfosCollection
    {
        internal ReadOnlyExternalMethodEvalInfoValueRefreshEvalInfosCollection(List<IEvalInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Holds the value-refresh expressions of an external method call; the parent's
    /// ValueRefreshEvalInfos_HasMembers flag follows this collection.
    /// </summary>
    internal class ExternalMethodEvalInfoValueRefreshEvalInfosCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        private ReadOnlyExternalMethodEvalInfoValueRefreshEvalInfosCollection _readOnlyCopy;

        public ExternalMethodEvalInfo ExternalMethodEvalInfo
        {
            get;
            private set;
        }

        public ExternalMethodEvalInfoValueRefreshEvalInfosCollection(ExternalMethodEvalInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExternalMethodEvalInfo = parentInfo;
        }

        public ReadOnlyExternalMethodEvalInfoValueRefreshEvalInfosCollection ReadOnly
        {
            get
            {
                // The view is a snapshot taken on first read; it is only replaced after a change
                // clears the cache.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExternalMethodEvalInfoValueRefreshEvalInfosCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // The flag is set on every change, removals included, and the stale snapshot is
            // dropped before listeners are told.
            this.ExternalMethodEvalInfo.ValueRefreshEvalInfos_HasMembers = true;
            this._readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
