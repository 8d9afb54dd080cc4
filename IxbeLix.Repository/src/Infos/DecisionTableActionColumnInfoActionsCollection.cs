/*
 * Holds the action infos of one decision table action column and gives interface consumers a
 * read-only view of them. The read-only wrapper is built from ToReadOnlyList on first request and
 * cached until the collection changes. Every change also marks the owning column as having
 * members.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyDecisionTableActionColumnInfoActionsCollection : ReadOnlyInfoCollection<IDecisionTableActionInfo>, IDecisionTableActionColumnInfoActionsCollection
    {
        internal ReadOnlyDecisionTableActionColumnInfoActionsCollection(List<IDecisionTableActionInfo> inner)
            : base(inner)
        {
        }
    }

    internal class DecisionTableActionColumnInfoActionsCollection : InfoCollection<DecisionTableActionInfo, IDecisionTableActionInfo>
    {
        private ReadOnlyDecisionTableActionColumnInfoActionsCollection _readOnlyCopy;

        public DecisionTableActionColumnInfo DecisionTableActionColumnInfo { get; private set; }

        public DecisionTableActionColumnInfoActionsCollection(DecisionTableActionColumnInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            this.DecisionTableActionColumnInfo = parentInfo;
        }

        public ReadOnlyDecisionTableActionColumnInfoActionsCollection ReadOnly
        {
            get
            {
                // The wrapper is rebuilt only after a change has cleared the cache, so repeated
                // reads between changes share one wrapper.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDecisionTableActionColumnInfoActionsCollection(ToReadOnlyList());
                }

                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Set to true on every change, removals included, and never reset here.
            DecisionTableActionColumnInfo.Actions_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
