using System;
using System.Collections.Generic;
using IxbeLix.Repository.Infos;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    /// <summary>
    /// One position of a collection, as a parent context key of the member container held there.
    /// Two instances for the same collection element and one-based index are equal, so a context
    /// can be looked up with a new instance. Value access goes to the member at that position;
    /// identity, dependency and dirty handling go to the collection element.
    /// </summary>
    internal sealed class CollectionMemberElement : IStateElement
    {
        private readonly CollectionElement _collection;
        private readonly int _memberIndex;
        private readonly int _hash;

        public CollectionMemberElement(CollectionElement collection, int oneBasedMemberIndex)
        {
            _collection = collection;
            _memberIndex = oneBasedMemberIndex;
            // Computed once. Both inputs are fixed for the instance's life, so the hash agrees
            // with Equals as long as the collection's hash is stable.
            _hash = HashCodeUtility.CombinePersistableHashCode(collection.GetHashCode(), oneBasedMemberIndex);
        }

        public CollectionElement Collection => _collection;

        /// <summary>
        /// One-based position of the member in the collection.
        /// </summary>
        public int MemberIndex => _memberIndex;

        public string GetElementId()
        {
            // Built from the collection's cached value, not from a value read in a scope or frame.
            return ElementIdentifier.FormatCollectionMemberPath(_collection.GetCachedValue().ElementId, _memberIndex);
        }

        public string GetEntityId(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // The entity id is parsed from the element id; scope, frame and stack are not used.
            return ElementIdentifier.Parse(GetElementId()).EntityId.ToString();
        }

        public object GetValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // GetMember receives the one-based index, e.g. 1 for the first member.
            return _collection.GetTypedValue(scope, frameId, valueStack).GetMember(_memberIndex);
        }

        public void SetValue(object value, DependencyScope scope, long frameId, IValueStack stack)
        {
            // The value must be a StateContainer or null; any other type throws
            // InvalidCastException.
            _collection.GetTypedValue(scope, frameId, stack).Set(_memberIndex, (StateContainer)value, scope, frameId, stack);
        }

        public void SetIsInvalidFlag(bool value, DependencyScope scope, long frameId, IValueStack stack)
        {
            _collection.SetIsInvalidFlag(value, scope, frameId, stack);
        }

        public void TrySetDefaultValue(Func<object> getValue, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Always throws; a position takes no default value.
            throw new NotSupportedException();
        }

        public bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            // A position has no bound value, so nothing is ever refreshed.
            return false;
        }

        public IEnumerable<DependencyRecord> GetValueDependencies()
        {
            return _collection.GetValueDependencies();
        }

        public void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            _collection.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);
        }

        public void AddDependent(IStateElement dependent)
        {
            _collection.AddDependent(dependent);
        }

        public void RemoveDependent(IStateElement dependent)
        {
            _collection.RemoveDependent(dependent);
        }

        public IEnumerable<IStateElement> SetDirty(bool stopIfAlreadyNotCurrent, Dependents collectedDependents, DependencyScope scope, long frameId)
        {
            return _collection.SetDirty(stopIfAlreadyNotCurrent, collectedDependents, scope, frameId);
        }

        public DependencyValue CreateDependencyValue(int sequenceId, DependencyRelationship relationship, object value)
        {
            return _collection.CreateDependencyValue(sequenceId, relationship, value);
        }

        /// <summary>
        /// The position holds no state of its own; the collection element is initialized and
        /// uninitialized by its container.
        /// </summary>
        public void Initialize(IBoundStateProvider boundProvider, BoundStateSettings stateSettings)
        {
            throw new NotSupportedException();
        }

        public void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId)
        {
            throw new NotSupportedException();
        }

        public Element ToSdkElement(IElementContext context)
        {
            return _collection.ToSdkElement(context);
        }

        public StateContainer Container => _collection.Container;

        public bool IsAlive => _collection.IsAlive;

        public Guid ContainerId => _collection.ContainerId;

        public int InfoId => _collection.InfoId;

        public bool IsCurrent
        {
            get { return _collection.IsCurrent; }
            set { _collection.IsCurrent = value; }
        }

        public bool IsDirty
        {
            get { return _collection.IsDirty; }
            set { _collection.IsDirty = value; }
        }

        public bool IsDependencyStateUnknown => _collection.IsDependencyStateUnknown;

        public bool HasBeenAssigned => _collection.HasBeenAssigned;

        public bool IsNotCurrent => _collection.IsNotCurrent;

        public IValueInfo ElementInfo => _collection.ElementInfo;

        public bool CanGetValue => _collection.CanGetValue;

        /// <summary>
        /// A position is none of these element kinds, although it forwards the rest to its
        /// collection.
        /// </summary>
        public bool IsRoot => false;

        public bool IsPrimitive => false;

        public bool IsCollection => false;

        public bool IsComplex => false;

        public bool IsContainerElement => false;

        public bool IsParentField => false;

        public bool Equals(IStateElement element)
        {
            var other = element as CollectionMemberElement;
            // Equal only to another position with the same index in an equal collection element.
            return other != null && other._memberIndex == _memberIndex && other._collection.Equals(_collection);
        }

        public override bool Equals(object obj)
        {
            // Objects that are not IStateElement compare unequal.
            return Equals(obj as IStateElement);
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override string ToString()
        {
            // E.g. "CollectionMemberElement: <collection id>[2]" for the second member.
            return GetType().Name + ": " + _collection.GetElementId() + "[" + _memberIndex + "]";
        }
    }
}
