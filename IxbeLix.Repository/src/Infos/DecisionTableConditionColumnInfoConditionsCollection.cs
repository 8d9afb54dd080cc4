/*
 * Holds the condition infos of one decision table condition column and gives interface consumers a
 * read-only view of them. The read-only wrapper is built from ToReadOnlyList on first request and
 * cached until the collection changes. Any change also marks the owning column as having
 * conditions.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyDecisionTableConditionColumnInfoConditionsCollection : ReadOnlyInfoCollection<IDecisionTableConditionInfo>, IDecisionTableConditionColumnInfoConditionsCollection
    {
        internal ReadOnlyDecisionTableConditionColumnInfoConditionsCollection(List<IDecisionTableConditionInfo> inner)
            : base(inner)
        {
        }
    }

    internal class DecisionTableConditionColumnInfoConditionsCollection : InfoCollection<DecisionTableConditionInfo, IDecisionTableConditionInfo>
    {
        private ReadOnlyDecisionTableConditionColumnInfoConditionsCollection _readOnlyCopy;

        public DecisionTableConditionColumnInfo DecisionTableConditionColumnInfo { get; private set; }

        /// <summary>
        /// The parent's Provider is read now and passed to the base, so the parent needs its
        /// provider before this collection is created.
        /// </summary>
        public DecisionTableConditionColumnInfoConditionsCollection(DecisionTableConditionColumnInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            this.DecisionTableConditionColumnInfo = parentInfo;
        }

        public ReadOnlyDecisionTableConditionColumnInfoConditionsCollection ReadOnly
        {
            get
            {
                // Rebuilt only after a change has cleared the cache.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDecisionTableConditionColumnInfoConditionsCollection(ToReadOnlyList());
                }

                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Set to true on every change, removals included, and never reset here.
            DecisionTableConditionColumnInfo.Conditions_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
