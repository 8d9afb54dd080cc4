/*
 * Holds the condition evaluation infos of one decision table condition column and gives interface
 * consumers a read-only view of them. The read-only wrapper is created lazily from ToReadOnlyList
 * and cached until the next change to the collection. Each change also marks the owning column as
 * having condition evaluations.
 */
using System.Collections.Generic;
using System.ComponentModel;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Loaders;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime;

namespace IxbeLix.Repository.Infos
{
    internal class ReadOnlyDecisionTableConditionColumnInfoConditionEvaluationsCollection : ReadOnlyInfoCollection<IDecisionTableConditionEvaluationInfo>, IDecisionTableConditionColumnInfoConditionEvaluationsCollection
    {
        internal ReadOnlyDecisionTableConditionColumnInfoConditionEvaluationsCollection(List<IDecisionTableConditionEvaluationInfo> inner)
            : base(inner)
        {
        }
    }

    internal class DecisionTableConditionColumnInfoConditionEvaluationsCollection : InfoCollection<DecisionTableConditionEvaluationInfo, IDecisionTableConditionEvaluationInfo>
    {
        private ReadOnlyDecisionTableConditionColumnInfoConditionEvaluationsCollection _readOnlyCopy;

        public DecisionTableConditionColumnInfo DecisionTableConditionColumnInfo { get; private set; }

        /// <summary>
        /// The parent's Provider is read at construction and passed to the base, so the parent must
        /// already hold the provider it should share.
        /// </summary>
        public DecisionTableConditionColumnInfoConditionEvaluationsCollection(DecisionTableConditionColumnInfo parentInfo)
            : base(parentInfo.Provider, null)
        {
            this.DecisionTableConditionColumnInfo = parentInfo;
        }

        public ReadOnlyDecisionTableConditionColumnInfoConditionEvaluationsCollection ReadOnly
        {
            get
            {
                // The wrapper is rebuilt only after a change has cleared the cache, so reads
                // between changes return the same wrapper.
                if (_readOnlyCopy == null)
                {
                    _readOnlyCopy = new ReadOnlyDecisionTableConditionColumnInfoConditionEvaluationsCollection(ToReadOnlyList());
                }

                return _readOnlyCopy;
            }
        }

        protected override void _onCollectionChanged(CollectionChangeEventArgs e)
        {
            // Set to true on every change, removals included, and never reset here.
            DecisionTableConditionColumnInfo.ConditionEvaluations_HasMembers = true;
            _readOnlyCopy = null;
            base._onCollectionChanged(e);
        }
    }
}
