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
	internal class ReadOnlyExternalMethodEvalInfoArgumentsCollection : ReadOnlyInfoCollection<IEvalInfo>, IExternalMethodEvalInfoArgumentsCollection
    {
        internal ReadOnlyExternalMethodEvalInfoArgumentsCollection(List<IEvalInfo> inner)
            : base(inner)
        {
        }
    }

    /// <summary>
    /// Holds an external method call's arguments and keeps the parent's Arguments_HasMembers flag
    /// in step with them.
    /// </summary>
    internal class ExternalMethodEvalInfoArgumentsCollection : InfoCollection<EvalInfo, IEvalInfo>
    {
        private ReadOnlyExternalMethodEvalInfoArgumentsCollection _readOnlyCopy;

        public ExternalMethodEvalInfo ExternalMethodEvalInfo
        {
            get;
            private set;
        }

        public ExternalMethodEvalInfoArgumentsCollection(ExternalMethodEvalInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            ExternalMethodEvalInfo = parentInfo;
        }

        public ReadOnlyExternalMethodEvalInfoArgumentsCollection ReadOnly
        {
            get
            {
                // The read-only view is built from a snapshot on first use and stays cached until
                // the collection changes.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyExternalMethodEvalInfoArgumentsCollection(ToReadOnlyList());
                }
                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Any change marks the parent as having members, including a removal that leaves the
            // collection empty, and drops the cached view so the next read rebuilds it.
            this.ExternalMethodEvalInfo.Arguments_HasMembers = true;
            this._readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
