/*
 * Keeps a state collection's members in step with an outside collection that is reached through a
 * bound state provider. On construction, one member is built for each outside item, with one-based
 * indexes and parent contexts. Each change the engine makes to its own members (add, logical add,
 * set, remove, clear, sort) is first pushed to the provider, and only then passed to
 * base.OnCollectionChanged. ReconcileBoundMemberChanges works in the other direction: it reads the
 * outside list and appends, replaces or drops members so both line up by position, raising the
 * modification id for each change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State
{
    internal class BoundStateCollection : StateCollection
    {
        /// <summary>
        /// Every read and write of the outside collection goes through this provider.
        /// </summary>
        protected readonly IBoundStateProvider _stateProvider;
        
        public BoundStateCollection(CollectionElement collectionElement, ICollectionInfo collectionInfo, IBoundStateProvider stateProvider, DependencyScope scope, long frameId)
            : base(collectionInfo, collectionElement.Container.CreateByScopeId)
        {
            // Assigned before InitMembers, because InitMembers reads it to list the outside items.
            _stateProvider = stateProvider;
            InitMembers(scope, frameId);
        }

        /// <summary>
        /// Runs base.InitMembers first, then adds one member for each outside item in the
        /// provider's order.
        /// </summary>
        protected override void InitMembers(DependencyScope scope, long frameId)
        {
            base.InitMembers(scope, frameId);
            
            // Indexes count from 1, so three outside items become members 1, 2 and 3.
            int oneBasedIndex = 1;
            IContainerInfo memberContainerInfo = (IContainerInfo)_info.MemberDataType;
            
            // With no outside collection there is nothing to add, and this return also skips the
            // reset of _modificationId below.
            if (_stateProvider.BoundMember.Value == null)
                return;

            foreach (object boundMember in _stateProvider.GetCollectionMembers())
            {
                // Unlike AddNewMember and LogicalAdd, no default value provider is passed; each
                // member here is built from an existing outside item.
                StateContainer memberContainer = CreateMember(memberContainerInfo, boundMember, null, scope, frameId);
                _members.Add(new CollectionMemberContainer<StateContainer>(oneBasedIndex, memberContainer));
                // Parent contexts get the same one-based index as the member's entry in _members.
                AddParentContexts(memberContainer, oneBasedIndex, scope, frameId);
                oneBasedIndex++;
            }
            // A freshly built member list counts as unmodified.
            _modificationId = 0;
        }

        protected override void OnCollectionChanged(InternalCollectionChangeType changeType, int oneBasedMemberIndex, StateContainer memberValue, int[] sortMap, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // Change types without a case here reach only the base call below.
            switch (changeType)
            {
                case InternalCollectionChangeType.Add:
                    AddBoundCollectionValue(memberValue);
                    break;
                case InternalCollectionChangeType.LogicalAdd:
                    LogicalAddBoundCollectionMember(oneBasedMemberIndex, memberValue);
                    break;
                case InternalCollectionChangeType.Set:
                    SetBoundCollectionMember(oneBasedMemberIndex, memberValue);
                    break;
                case InternalCollectionChangeType.Remove:
                    RemoveBoundCollectionMember(oneBasedMemberIndex, memberValue);
                    break;
                case InternalCollectionChangeType.Clear:
                    ClearBoundCollectionMembers();
                    break;
                case InternalCollectionChangeType.Sort:
                    SortBoundCollectionMembers(sortMap);
                    break;
            }
            // The base handling runs after the provider call, so the outside collection is already
            // changed when the base logic sees the change.
            base.OnCollectionChanged(changeType, oneBasedMemberIndex, memberValue, sortMap, scope, frameId, valueStack);
        }

        protected virtual void SortBoundCollectionMembers(int[] sortMap)
        {
            _stateProvider.ReorderCollectionMembers(sortMap);
        }

        protected virtual void ClearBoundCollectionMembers()
        {
            _stateProvider.ClearCollectionMembers();
        }

        protected virtual void SetBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            // Set and LogicalAdd both pass the member's bound value together with its one-based
            // index.
            _stateProvider.SetCollectionMember(oneBasedMemberIndex, memberValue.BoundValue.Value);
        }

        protected virtual void LogicalAddBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            _stateProvider.LogicalAddCollectionMember(oneBasedMemberIndex, memberValue.BoundValue.Value);
        }

        protected virtual void AddBoundCollectionValue(StateContainer memberValue)
        {
            // Add passes no index, only the member's bound value.
            _stateProvider.AddCollectionMember(memberValue.BoundValue.Value);
        }

        protected virtual void RemoveBoundCollectionMember(int oneBasedMemberIndex, StateContainer memberValue)
        {
            // Remove also passes this collection's parent contexts and the member's own, along
            // with the index and the bound value.
            _stateProvider.RemoveCollectionMember(_parentContexts, memberValue.GetParentContexts(), oneBasedMemberIndex, memberValue.BoundValue.Value);
        }

        protected override StateContainer AddNewMember(object boundMember, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            IContainerInfo memberContainerInfo = (IContainerInfo)_info.MemberDataType;
            // The lambda defers the provider call until CreateMember invokes it, if it does.
            Func<object> defaultValueProvider = () => _stateProvider.GetDefaultValueForMember(memberContainerInfo);
            StateContainer newContainer = CreateMember(memberContainerInfo, boundMember, defaultValueProvider, scope, frameId);
            // The new member is put at the end through Append, which receives the value stack as
            // well.
            return Append(newContainer, scope, frameId, valueStack);
        }

        /// <summary>
        /// The collection's own bound value is the provider's bound member.
        /// </summary>
        public override IBoundValue BoundValue { get { return _stateProvider.BoundMember; } }
        /// <summary>
        /// Each outside item is converted to the member type and logically added at positions 1, 2,
        /// 3 and so on, and then the members are rebuilt. The outside collection must be non-null,
        /// because its runtime type is read to find the member type.
        /// </summary>
        public override void SetMembersFromExternalResult(IEnumerable boundCollection, DependencyScope scope, long frameId)
        {
            Type memberType = TypeUtils.GetMemberType(_stateProvider.BoundMember.Value.GetType());
            int index = 1;
            foreach (object member in boundCollection)
                _stateProvider.LogicalAddCollectionMember(index++, ImplicitCaster.Convert(member, memberType));
            // Rebuilds members from the provider, which now holds the items that were just added.
            InitMembers(scope, frameId);

            // The counter is reused to number the members from 1 for instrumentation.
            index = 1;
            if (scope.Engine.ShouldInstrument_CollectionMemberAdded)
            {
                foreach (var memberContainer in GetMembers())
                    scope.Engine.Instrument_CollectionMemberAdded(this, memberContainer.MemberValue, index++, frameId);
            }
        }

        public override StateContainer LogicalAdd(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            IContainerInfo memberContainerInfo = (IContainerInfo)_info.MemberDataType;
            Func<object> defaultValueProvider = () => _stateProvider.GetDefaultValueForMember(memberContainerInfo);
            // A null bound member plus the default value provider means the new member starts from
            // a default value and not from an outside item.
            StateContainer newContainer = CreateMember(memberContainerInfo, null, defaultValueProvider, scope, frameId);
            return LogicalAdd(oneBasedMemberIndex, newContainer, scope, frameId, valueStack);
        }

        public override void LogicalClear(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // The base clear runs only when the provider reports true.
            if (_stateProvider.LogicalClearCollectionMembers())
                base.LogicalClear(scope, frameId, valueStack);
        }

        /// <summary>
        /// Matches members to a snapshot of the outside list by position and returns whether
        /// anything changed. Example: members [A, B, C] and outside [A, X]: A is kept, B is
        /// replaced by X, C is dropped, and _modificationId rises by 2.
        /// </summary>
        public override bool ReconcileBoundMemberChanges(CollectionElement collection, DependencyScope scope, long frameId)
        {
            bool changed = false;
            // With no provider nothing is compared, and the method returns false.
            if (_stateProvider != null)
            {
                // Snapshotting to an array gives a fixed count and index access for the comparison
                // below.
                object[] boundMembers = _stateProvider.GetCollectionMembers().ToArray();
                // Shortcut for an outside list that has become empty: a single modification bump
                // and a cleared event, with no user-modified event. If both lists are empty, this
                // is skipped and the loops below do nothing.
                if (_members.Count > 0 && boundMembers.Length == 0)
                {
                    foreach (CollectionMemberContainer<StateContainer> member in _members)
                        RemoveParentContexts(member.MemberValue, member.OneBasedMemberIndex, scope, frameId);
                    
                    this._members.Clear();
                    this._modificationId++;
                    if (scope.Engine.ShouldInstrument_StateChanges)
                        scope.Engine.Instrument_CollectionCleared(collection);
                    return true;
                }

                IContainerInfo memberContainerInfo = (IContainerInfo)_info.MemberDataType;
                Func<object> defaultValueProvider = () => _stateProvider.GetDefaultValueForMember(memberContainerInfo);
                int memberIndex = 0;
                foreach (object member in boundMembers)
                {
                    // Outside items past the current member count are appended, with index
                    // memberIndex + 1.
                    if (memberIndex >= _members.Count)
                    {
                        changed = true;
                        StateContainer newContainer = CreateMember(memberContainerInfo, member, defaultValueProvider, scope, frameId);
                        _members.Add(new CollectionMemberContainer<StateContainer>(memberIndex + 1, newContainer));
                        _modificationId++;
                        AddParentContexts(newContainer, memberIndex + 1, scope, frameId);
                    }
                    else
                    {
                        CollectionMemberContainer<StateContainer> memberContainer = _members[memberIndex];
                        // Members whose bound value still matches keep their existing container.
                        if (!memberContainer.MemberValue.IsSameBoundValue(member))
                        {
                            changed = true;
                            StateContainer newContainer = CreateMember(memberContainerInfo, member, defaultValueProvider, scope, frameId);
                            // The old member's parent contexts are removed before the new member's
                            // are added under the same index.
                            RemoveParentContexts(memberContainer.MemberValue, memberContainer.OneBasedMemberIndex, scope, frameId);
                            _members[memberIndex] = new CollectionMemberContainer<StateContainer>(memberIndex + 1, newContainer);
                            _modificationId++;
                            AddParentContexts(newContainer, memberIndex + 1, scope, frameId);
                        }
                    }
                    memberIndex++;
                }

                // Members past the end of the outside list are dropped; as in the clear above,
                // they lose their parent contexts.
                while (_members.Count > memberIndex)
                {
                    changed = true;
                    CollectionMemberContainer<StateContainer> droppedMember = _members[memberIndex];
                    RemoveParentContexts(droppedMember.MemberValue, droppedMember.OneBasedMemberIndex, scope, frameId);
                    // Removing at memberIndex each time shrinks the list until its count equals
                    // the length of the outside list.
                    _members.RemoveAt(memberIndex);
                    _modificationId++;
                }
            }

            // Reports the new count once per reconcile, and only when something changed; the
            // empty-list path above returns earlier with its own event.
            if (changed && scope.Engine.ShouldInstrument_StateChanges)
                scope.Engine.Instrument_CollectionUserModified(collection, this.Count);

            return changed;
        }

        public override bool IsBound { get { return true; } }
    }
}
