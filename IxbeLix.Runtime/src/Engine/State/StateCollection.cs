/*
 * Holds the ordered members of a collection of state containers, with one-based indices, and keeps
 * each member's parent-context links in step with its position. Each mutating operation changes
 * _members, increments _modificationId, attaches or detaches parent contexts on the affected
 * members, and calls OnCollectionChanged to notify every CollectionElement in _parentContexts.
 * Engine instrumentation hooks fire only when the matching ShouldInstrument flag is set. Parent
 * contexts arrive through AddParentContext(IStateElement, ...), which passes them down to every
 * member. Removing the last parent context empties the collection. Subclasses can override member
 * creation, logical operations and bound-value handling, whose base versions do nothing or return
 * false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

// ReSharper disable CheckNamespace
namespace IxbeLix.Runtime.Engine.State
{
	internal partial class StateCollection : IContextRelativeState, IEngineCollection<StateContainer>
	{
		/// <summary>
		/// Tells OnCollectionChanged what happened. Add, LogicalAdd and Set notify parents with the
		/// affected member; the other kinds notify without one.
		/// </summary>
		protected enum InternalCollectionChangeType
		{
			Add,
			LogicalAdd,
			Remove,
			Clear,
			LogicalClear,
			Set,
			Sort
		}

		/// <summary>
		/// Computed from the first parent context when first read and cached afterwards. Reading it
		/// before any parent context exists throws, because _parentContexts[0] is out of range.
		/// </summary>
		private readonly Lazy<string> _elementId;

		/// <summary>
		/// The CollectionElements this collection is attached to. The first one is the primary
		/// element used by GetElement and ElementId.
		/// </summary>
		protected readonly List<CollectionElement> _parentContexts;
		protected readonly ICollectionInfo _info;
		protected readonly Guid _createdByScopeId;
		/// <summary>
		/// Each entry pairs a member with its one-based index, and the entry at list position i
		/// carries index i + 1. ResetMemberContexts and Sort rewrite the entries to restore this.
		/// </summary>
		protected List<CollectionMemberContainer<StateContainer>> _members;
		/// <summary>
		/// Incremented on every structural change and reset to 0 by InitMembers, so observers can
		/// compare values to detect changes.
		/// </summary>
		protected int _modificationId;

		public int ModificationId
		{
			get { return _modificationId; }
		}

		/// <summary>
		/// Builds a member of the collection's member type, optionally backed by a bound object,
		/// then hands it to Append for validation and wiring.
		/// </summary>
		protected virtual StateContainer AddNewMember(object boundMember, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			IContainerInfo memberContainerInfo = (IContainerInfo) _info.MemberDataType;
			StateContainer member = CreateMember(memberContainerInfo, boundMember, null, scope, frameId);
			return Append(member, scope, frameId, valueStack);
		}

		/// <summary>
		/// Renumbers the members from startIndex onward, using computeNewIndex to map old index to
		/// new. Example: removing index 2 from [A,B,C] leaves [A,C] with C still labelled 3.
		/// Skip(1) yields C, the function gives 2, C's contexts are remapped 3→2, and _members[1]
		/// is rewritten. The ToArray snapshot is needed because _members is assigned inside the
		/// loop.
		/// </summary>
		private void ResetMemberContexts(int startIndex, Func<int, int> computeNewIndex)
		{
			CollectionMemberContainer<StateContainer>[] members = _members.Skip(startIndex - 1).ToArray();;
			foreach (var collectionMemberTuple in members)
			{
				int oneBasedIndex = computeNewIndex(collectionMemberTuple.OneBasedMemberIndex);
				collectionMemberTuple.MemberValue.ResetMemberContexts(_parentContexts, new List<IndexMapItem> { new IndexMapItem(collectionMemberTuple.OneBasedMemberIndex, oneBasedIndex) });
				_members[oneBasedIndex - 1] = new CollectionMemberContainer<StateContainer>(oneBasedIndex, collectionMemberTuple.MemberValue);
				_modificationId++;
				
			}
		}

		/// <summary>
		/// Created through the session state as an internal entity, stamped with the scope id that
		/// created this collection.
		/// </summary>
		protected virtual StateContainer CreateMember(IContainerInfo memberContainerInfo, object boundValue, Func<object> getBoundValue,
			DependencyScope scope, long frameId)
		{
			return scope.Engine.SessionState.CreateContainer(memberContainerInfo, scope, frameId, EntityOrigin.Internal, boundValue, getBoundValue, false, true, _createdByScopeId);
		}

		protected void AddParentContexts(StateContainer member, int oneBasedMemberIndex, DependencyScope scope, long frameId)
		{
			foreach (CollectionElement parentContext in _parentContexts)
			{
				member.AddParentContext(parentContext, oneBasedMemberIndex, scope, frameId);
			}
		}

		protected void RemoveParentContexts(StateContainer member, int oneBasedMemberIndex, DependencyScope scope, long frameId)
		{
			foreach (CollectionElement parentContext in _parentContexts)
			{
				member.RemoveParentContext(parentContext, oneBasedMemberIndex, scope, frameId);
			}
		}

		/// <summary>
		/// Detaches existing members from every parent before replacing the list. When _members is
		/// still null, as on a fresh instance, it only creates the empty list.
		/// </summary>
		protected virtual void InitMembers(DependencyScope scope, long frameId)
		{
			if (_members != null)
			{
				for (int i = 0; i < _members.Count; i++)
				{
					CollectionMemberContainer<StateContainer> memberTuple = _members[i];
					RemoveParentContexts(memberTuple.MemberValue, i + 1, scope, frameId);
				}
			}
			_members = new List<CollectionMemberContainer<StateContainer>>();
			_modificationId = 0;
		}

		/// <summary>
		/// Virtual so subclasses can react to the index or the sort map. The base class only
		/// forwards the notification to every parent context.
		/// </summary>
		protected virtual void OnCollectionChanged(InternalCollectionChangeType changeType, int oneBasedMemberIndex, StateContainer memberValue, int[] sortMap, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			switch (changeType)
			{
				case InternalCollectionChangeType.Add:
				case InternalCollectionChangeType.LogicalAdd:
				case InternalCollectionChangeType.Set:
					// Member was added
					for (int i = 0; i < _parentContexts.Count; i++)
					{
						// Notify the parents of the change
						_parentContexts[i].OnCollectionChanged(memberValue, scope, frameId,  valueStack);
					}
					break;
				case InternalCollectionChangeType.Remove:
				case InternalCollectionChangeType.Clear:
				case InternalCollectionChangeType.LogicalClear:
				case InternalCollectionChangeType.Sort:
					for (int i = 0; i < _parentContexts.Count; i++)
					{
						// Notify the parents of the change
						_parentContexts[i].OnCollectionChanged(scope, frameId, valueStack);
					}
					break;
			}
		}

		#region Constructor

        /// <summary>
        /// Used by the Expressions static constructor. It leaves _info, _parentContexts, _members
        /// and Id unset.
        /// </summary>
        private StateCollection()
        {
        }

        /// <summary>
        /// Does not create _members; the public constructor follows up with InitMembers.
        /// </summary>
        protected StateCollection(ICollectionInfo collectionInfo, Guid createdByScopeId)
		{
			_info = collectionInfo;
			Id = Guid.NewGuid();
			_parentContexts = new List<CollectionElement>();
		    // Deferred because parent contexts are added after construction. Once computed, the
		    // value does not follow later parent changes.
		    _elementId = new Lazy<string>(() =>
		                                      {
		                                          CollectionElement parentElement = _parentContexts[0];
		                                          StateContainer container = parentElement.Container;
		                                          IValueInfo elementInfo = parentElement.ElementInfo;
		                                          return ElementIdentifier.FormatValuePath(container.GetElementId(), elementInfo.Name);
		                                      });
			_createdByScopeId = createdByScopeId;
		}

        /// <summary>
        /// The creating scope id is taken from the owning element's container.
        /// </summary>
        public StateCollection(CollectionElement collectionElement, ICollectionInfo collectionInfo, DependencyScope scope, long frameId)
			: this(collectionInfo, collectionElement.Container.CreateByScopeId)
		{
			InitMembers(scope, frameId);
		}

		#endregion

		#region IContextRelativeState

		/// <summary>
		/// A fresh array of member container ids in index order.
		/// </summary>
		public Guid[] MemberIds
		{
			get
			{
				var memberIds = new Guid[_members.Count];
				for (int i = 0; i < _members.Count; i++)
				{
					memberIds[i] = _members[i].MemberValue.ContainerId;
				}
				return memberIds;
			}
		}

        /// <summary>
        /// A lazy iterator that reads _members at each step, so changes made during enumeration
        /// show up in it.
        /// </summary>
        public IEnumerable<StateContainer> GetUnboundValue()
        {
            for (int i = 0; i < _members.Count; i++)
            {
                yield return _members[i].MemberValue;
            }
        }

        #endregion

        #region ISharedMutableState

        public Guid Id { get; }

        public virtual IBoundValue BoundValue { get { return null; } }

		#endregion

		#region API

		public StateContainer AddWithBoundObject(object boundMember, DependencyScope scope, long frameId,  IValueStack valueStack)
		{
			return AddNewMember(boundMember, scope, frameId, valueStack);
		}

		/// <summary>
		/// Virtual hook; subclasses fill members from an external result.
		/// </summary>
		public virtual void SetMembersFromExternalResult(System.Collections.IEnumerable boundCollection, DependencyScope scope, long frameId)
		{
            // Base does nothing
        }

        public StateContainer Add(DependencyScope scope, long frameId,  IValueStack valueStack)
        { 
            return AddNewMember(null, scope, frameId, valueStack);
        }

        /// <summary>
        /// The member is added to the list before AddParentContexts, so _members.Count equals its
        /// new one-based index. Example: appending to a 2-member collection gives index 3.
        /// </summary>
        public StateContainer Append(StateContainer member, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            if (member == null) throw new InvalidOperationException("Collection member cannot be null.");
            if (member.ContainerInfo.InfoId != _info.MemberDataType.InfoId) throw new InvalidOperationException("Incorrect container type added to collection.");
            _members.Add(new CollectionMemberContainer<StateContainer>(_members.Count + 1, member));
            _modificationId++;
            AddParentContexts(member, _members.Count, scope, frameId);
            OnCollectionChanged(InternalCollectionChangeType.Add, _members.Count, member, null, scope, frameId, valueStack);
            if (scope.Engine.ShouldInstrument_CollectionMemberAdded)
            {
                scope.Engine.Instrument_CollectionMemberAdded(this,  member, _members.Count, frameId);
            }
            return member;
        }


        /// <summary>
        /// Replaces the member at an existing index. The index must lie within 1..Count, since the
        /// list indexer is used for the write.
        /// </summary>
        public StateContainer Set(int oneBasedMemberIndex, StateContainer newMemberValue, DependencyScope scope, long frameId,  IValueStack valueStack)
		{
			IContainerInfo memberContainerInfo = (IContainerInfo) _info.MemberDataType;
			if (newMemberValue.ContainerInfo.InfoId != memberContainerInfo.InfoId)
			{
				throw EngineExceptionFactory.StateIncompatibleStateTypesForAssignment();
			}
			if (_members.Count >= oneBasedMemberIndex)
			{
                CollectionMemberContainer<StateContainer> memberTuple = _members[oneBasedMemberIndex - 1];
				// Assigning the same member again returns early, with no modification bump and no
				// notification.
				if (memberTuple.MemberValue.Equals(newMemberValue))
				{
					return newMemberValue;
				}
				RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
			}
			_members[oneBasedMemberIndex - 1] = new CollectionMemberContainer<StateContainer>(oneBasedMemberIndex, newMemberValue);
			_modificationId++;
			AddParentContexts(newMemberValue, oneBasedMemberIndex, scope, frameId);
			OnCollectionChanged(InternalCollectionChangeType.Set, oneBasedMemberIndex, newMemberValue, null, scope, frameId, valueStack);
			if (scope.Engine.ShouldInstrument_CollectionMemberAdded)
			{
				scope.Engine.Instrument_CollectionMemberAdded(this, newMemberValue, oneBasedMemberIndex, frameId);
			}
			return newMemberValue;
		}

		public virtual StateContainer LogicalAdd(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			IContainerInfo memberContainerInfo = (IContainerInfo) _info.MemberDataType;
			StateContainer member = CreateMember(memberContainerInfo, null, null, scope, frameId);
			return LogicalAdd(oneBasedMemberIndex, member, scope, frameId, valueStack);
		}

        /// <summary>
        /// Replaces the member at the index, detaching the old one, or appends when the index is
        /// past the end. Unlike Set, it does not skip when the new member equals the old one.
        /// </summary>
        public StateContainer LogicalAdd(int oneBasedMemberIndex, StateContainer member, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            IContainerInfo memberContainerInfo = (IContainerInfo)_info.MemberDataType;
            if (member.ContainerInfo.InfoId != memberContainerInfo.InfoId)
            {
                throw EngineExceptionFactory.StateIncompatibleStateTypesForAssignment();
            }
            if (_members.Count >= oneBasedMemberIndex)
            {
                CollectionMemberContainer<StateContainer> memberTuple = _members[oneBasedMemberIndex - 1];
                RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
                _members[oneBasedMemberIndex - 1] = new CollectionMemberContainer<StateContainer>(oneBasedMemberIndex, member);
            }
            else
            {
                _members.Add(new CollectionMemberContainer<StateContainer>(oneBasedMemberIndex, member));
            }
            _modificationId++;
            AddParentContexts(member, oneBasedMemberIndex, scope, frameId);
            OnCollectionChanged(InternalCollectionChangeType.LogicalAdd, oneBasedMemberIndex, member, null, scope, frameId, valueStack);
            if (scope.Engine.ShouldInstrument_CollectionMemberAdded)
            {
                scope.Engine.Instrument_CollectionMemberAdded(this, member, oneBasedMemberIndex, frameId);
            }
            return member;
        }

        /// <summary>
        /// An index below 1 throws. An index past the end first creates blank members: removing
        /// index 5 from 3 members adds members 4 and 5, then removes member 5. Instrumentation and
        /// notification run while the member is still in place; detaching and removal follow.
        /// </summary>
        public void Remove(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			if (oneBasedMemberIndex < 1)
			{
				throw EngineExceptionFactory.CollectionMemberIndexIsLessThanOne(oneBasedMemberIndex.ToString());
			}
			EnsureMembersUpTo(oneBasedMemberIndex, scope, frameId, valueStack);
			CollectionMemberContainer<StateContainer> memberTuple = _members[oneBasedMemberIndex - 1];
            if (scope.Engine.ShouldInstrument_CollectionMemberRemoved)
			{
                scope.Engine.Instrument_CollectionMemberRemoved(this,  memberTuple.MemberValue, oneBasedMemberIndex, frameId);
			}
			OnCollectionChanged(InternalCollectionChangeType.Remove, oneBasedMemberIndex, memberTuple.MemberValue, null, scope, frameId, valueStack);
			RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
        
            _members.RemoveAt(oneBasedMemberIndex - 1);
			_modificationId++;
            // Shifts every later member down by one index and remaps its contexts to match.
            ResetMemberContexts(oneBasedMemberIndex, currentIndex => currentIndex - 1);
        }

		/// <summary>
		/// Detaches every member, reporting each removal when instrumentation is on, then empties
		/// the list and notifies parents with index 0. GetElement yields null when no parent
		/// context exists.
		/// </summary>
		public void Clear(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			if (scope.Engine.ShouldInstrument_CollectionMemberRemoved)
			{
				for (int oneBasedMemberIndex = 1; oneBasedMemberIndex <= _members.Count; oneBasedMemberIndex++)
				{
					var memberTuple = _members[oneBasedMemberIndex - 1];
					scope.Engine.Instrument_CollectionMemberRemoved(this, memberTuple.MemberValue, oneBasedMemberIndex, frameId);
					RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
				}
			}
			else
			{
				for (int oneBasedMemberIndex = 1; oneBasedMemberIndex <= _members.Count; oneBasedMemberIndex++)
				{
					var memberTuple = _members[oneBasedMemberIndex - 1];
					RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
				}
			}
			_members.Clear();
			_modificationId++;
			OnCollectionChanged(InternalCollectionChangeType.Clear, 0, null, null, scope, frameId, valueStack);
			if (scope.Engine.ShouldInstrument_StateChanges)
			{
				scope.Engine.Instrument_CollectionCleared(this.GetElement());
			}
		}

		/// <summary>
		/// The same as Clear, but reported as LogicalClear and without the cleared instrumentation.
		/// It is virtual so subclasses can change it.
		/// </summary>
		public virtual void LogicalClear(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			if (scope.Engine.ShouldInstrument_CollectionMemberRemoved)
			{
				for (int oneBasedMemberIndex = 1; oneBasedMemberIndex <= _members.Count; oneBasedMemberIndex++)
				{
					var memberTuple = _members[oneBasedMemberIndex - 1];
					scope.Engine.Instrument_CollectionMemberRemoved(this, memberTuple.MemberValue, oneBasedMemberIndex, frameId);
					RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
				}
			}
			else
			{
				for (int oneBasedMemberIndex = 1; oneBasedMemberIndex <= _members.Count; oneBasedMemberIndex++)
				{
					var memberTuple = _members[oneBasedMemberIndex - 1];
					RemoveParentContexts(memberTuple.MemberValue, oneBasedMemberIndex, scope, frameId);
				}
			}
			_members.Clear();
			_modificationId++;
			OnCollectionChanged(InternalCollectionChangeType.LogicalClear, 0, null, null, scope, frameId, valueStack);
		}

		/// <summary>
		/// The sorter receives the members in current order and returns the new order, which is
		/// renumbered 1..n. Example: [A,B,C] sorted to [C,A,B] gives the maps C 3→1, A 1→2 and B
		/// 2→3, and the sort map passed to parents is [3,1,2]. Removals are reported with the old
		/// indices and additions with the new ones.
		/// </summary>
		public void Sort(Func<IEnumerable<StateContainer>, IEnumerable<StateContainer>> sorter, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			int oneBasedMemberIndex = 1;
			
			if (scope.Engine.ShouldInstrument_StateChanges)
			{
				// Reports the count taken before sorting.
				scope.Engine.Instrument_CollectionSorted(GetElement(), Count);
			}
			
			if (scope.Engine.ShouldInstrument_CollectionMemberRemoved)
			{
				foreach (var member in GetMembers())
				{
					scope.Engine.Instrument_CollectionMemberRemoved(this, member.MemberValue, oneBasedMemberIndex++, frameId);
				}
			}

			// A lookup, because one container may occupy several positions. Zip then pairs its old
			// and new indices in order.
			var preSortIndexMap = GetMembers().ToLookup(container => container.MemberValue.ContainerId,
				container => container.OneBasedMemberIndex);

			// Update members
			_members = sorter(_members.Select(container => container.MemberValue))
				.Select((member, i) => new CollectionMemberContainer<StateContainer>(i + 1, member))
				.ToList();

			_modificationId++;

			// Update parent contexts
			var members = GetMembers().ToList();
			var postSortIndexMap = members.ToLookup(container => container.MemberValue.ContainerId,
				container => container.OneBasedMemberIndex);
			var indexMap = members.Distinct().Select(
				  memberContainer => new
					  {
						  Member = memberContainer.MemberValue,
						  IndexMap = preSortIndexMap[memberContainer.MemberValue.ContainerId]
							  .Zip(postSortIndexMap[memberContainer.MemberValue.ContainerId],
								   (oldIndex, newIndex) => new IndexMapItem(oldIndex, newIndex))
					  }).ToArray();
			foreach (var item in indexMap)
			{
				item.Member.ResetMemberContexts(_parentContexts, item.IndexMap);
			}

			oneBasedMemberIndex = 1;
			if (scope.Engine.ShouldInstrument_CollectionMemberAdded)
			{
				foreach (var member in members)
				{
					scope.Engine.Instrument_CollectionMemberAdded(this, member.MemberValue, oneBasedMemberIndex++, frameId);
				}
			}
			
			OnCollectionChanged(InternalCollectionChangeType.Sort, 0, null, indexMap.SelectMany(item => item.IndexMap).Select(map => map.OldIndex).ToArray(),scope,frameId,valueStack);

		}

		#endregion

		#region IEngineCollection<StateContainer> Members

		public int Count
		{
			get { return _members.Count; }
		}

		/// <summary>
		/// Appends blank members through Add until Count reaches the index, notifying parents for
		/// each one. It does nothing when the index is already within range.
		/// </summary>
		public void EnsureMembersUpTo(int oneBasedMemberIndex, DependencyScope scope, long frameId, IValueStack valueStack)
		{
			while (oneBasedMemberIndex > _members.Count)
			{
				Add(scope, frameId, valueStack);
			}
		}

		/// <summary>
		/// Valid range is 1..Count. Below 1 and above Count throw different exceptions.
		/// </summary>
		public StateContainer GetMember(int oneBasedMemberIndex)

		{
			if (oneBasedMemberIndex < 1)
			{
				throw EngineExceptionFactory.CollectionMemberIndexIsLessThanOne(oneBasedMemberIndex.ToString());
			}
			if (oneBasedMemberIndex > _members.Count)
			{
				throw IntegrationExceptionFactory.SDKUnableToFindElementAtIndexInCollection(oneBasedMemberIndex.ToString());
			}
			return _members[oneBasedMemberIndex - 1].MemberValue;
		}

		/// <summary>
		/// Returns the live list, so changes made through the API are visible to anyone holding it.
		/// </summary>
		public IEnumerable<CollectionMemberContainer<StateContainer>> GetMembers()
		{
			return _members;
		}

		/// <summary>
		/// Null when the collection is empty.
		/// </summary>
		CollectionMemberContainer<StateContainer> IEngineCollection<StateContainer>.GetFirstMemberOrDefault()
		{
			return _members.Count > 0 ? _members[0] : null;
		}

		/// <summary>
		/// Null when the collection is empty.
		/// </summary>
		CollectionMemberContainer<StateContainer> IEngineCollection<StateContainer>.GetLastMemberOrDefault()
		{
			return _members.Count > 0 ? _members[_members.Count - 1] : null;
		}

		/// <summary>
		/// Uses the first match by Equals, or -1 when the member is absent.
		/// </summary>
		public int GetIndexOfMember(StateContainer member)
		{
			var tuple = _members.FirstOrDefault(tup => tup.MemberValue.Equals(member));
			return tuple != null ? tuple.OneBasedMemberIndex : -1;
		}

		public void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
		{
			_members.ForEach(
				member => member.MemberValue.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId));
		}

		/// <summary>
		/// The base collection is not bound, so there is nothing to reconcile.
		/// </summary>
		public virtual bool ReconcileBoundMemberChanges(CollectionElement collection, DependencyScope scope, long frameId)
		{
			// Does nothing in the base class
			return false;
		}

		#endregion

		#region IStateElement

		/// <summary>
		/// Records the element and attaches it to each member at that member's index. When the
		/// field cascades its parent context, each member also gets the element's container as
		/// implicit parent. The element must be a CollectionElement, or the cast throws.
		/// </summary>
		public void AddParentContext(IStateElement element, DependencyScope scope, long frameId)
		{
            _parentContexts.Add((CollectionElement) element);
			foreach (CollectionMemberContainer<StateContainer> member in _members)
			{
				member.MemberValue.AddParentContext((CollectionElement) element, member.OneBasedMemberIndex, scope,
					frameId);
			}

			IFieldInfo fieldInfo = element.ElementInfo as IFieldInfo;
			if (fieldInfo != null && fieldInfo.AutoCascadeParentContext)
			{
				foreach (CollectionMemberContainer<StateContainer> member in _members)
				{
					member.MemberValue.SetImplicitParent(element, element.Container, scope, frameId);
				}
			}
		}

		/// <summary>
		/// Index-based attachment applies to members, not to the collection itself.
		/// </summary>
		public void AddParentContext(CollectionElement element, int index, DependencyScope scope, long frameId)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Detaches the element from every member. When no parent contexts remain, the members are
        /// dropped without any notification. The implicit-parent reset that follows therefore
        /// reaches members only if other parents remain.
        /// </summary>
        public void RemoveParentContext(IStateElement element, DependencyScope scope, long frameId)
		{
			_parentContexts.Remove((CollectionElement) element);
			for (int i = 1; i <= _members.Count; i++)
			{
				_members[i - 1].MemberValue.RemoveParentContext((CollectionElement) element, i, scope, frameId);
			}
			if (_parentContexts.Count == 0)
			{
				_members.Clear();
				_modificationId++;
			}

			IFieldInfo fieldInfo = element.ElementInfo as IFieldInfo;
			if (fieldInfo != null && fieldInfo.AutoCascadeParentContext)
			{
				foreach (CollectionMemberContainer<StateContainer> member in _members)
				{
					member.MemberValue.SetImplicitParent(element, null, scope, frameId);
				}
			}
		}

		public void RemoveParentContext(CollectionElement element, int index, DependencyScope scope, long frameId)
		{
			throw new NotSupportedException();
		}

		public void ResetMemberContexts(IEnumerable<CollectionElement> element, IEnumerable<IndexMapItem> newIndices)
        {
            throw new NotSupportedException();
        }

        public void SetImplicitParent(IStateElement element, StateContainer container, DependencyScope scope, long frameId)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The primary element, or null before any parent context is added.
        /// </summary>
        public CollectionElement GetElement()
		{
			return _parentContexts.Count > 0 ? _parentContexts[0] : null;
		}

		public string ElementId
		{
			get
			{
				return _elementId.Value;
			}
		}

		/// <summary>
		/// Combines every parent container's element ids with this field's name. Results are
		/// ordered by their count of '/' and '[' characters, so paths with fewer separators come
		/// first. OrderBy is stable, so ties keep their discovery order.
		/// </summary>
		public IEnumerable<string> GetAllElementIds()
		{
			var sb = new List<string>();
			foreach (CollectionElement parentContext in _parentContexts)
			{
				StateContainer parentContainer = parentContext.Container;
				IValueInfo valueInfo = parentContext.ElementInfo;
				sb.AddRange(
					from parentPath in parentContainer.GetAllElementIds()
					select ElementIdentifier.FormatValuePath(parentPath, valueInfo.Name));
			}
			return sb.Select(id => Tuple.Create(id.Count(ch => ch == '/' || ch == '['), id))
				.OrderBy(tuple => tuple.Item1)
				.Select(tuple => tuple.Item2);
		}

		public virtual bool IsBound { get { return false; } }

		#endregion
	}
}
