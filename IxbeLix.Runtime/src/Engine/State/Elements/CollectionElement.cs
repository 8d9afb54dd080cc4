using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.SDK.Schema;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    /// <summary>
    /// A field whose value is a collection of member containers. The collection is made on the
    /// first read, bound to the parent's object when the parent is bound, and this element is its
    /// parent context. Reads are recorded as collection dependencies, which compare the member
    /// ids rather than the collection instance.
    /// </summary>
    internal class CollectionElement : StateElementBase<StateCollection>
    {
        public CollectionElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        /// <summary>
        /// Unlinks the held collection from this element, unless the session is ending.
        /// </summary>
        public override void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId)
        {
            var collection = _cachedValue;
            _cachedValue = null;

            if (collection != null && !sessionEnd)
                collection.RemoveParentContext(this, scope, frameId);

            base.Uninitialize(sessionEnd, scope, frameId);
        }

        public override StateCollection GetTypedValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            var collection = EnsureCollection(null, scope, frameId);

            OnValueRead(collection, scope, frameId);

            return collection;
        }

        protected override void OnValueRead(StateCollection result, DependencyScope scope, long frameId)
        {
            scope.Engine.TraceConsumer.TraceValueRead(this, result, frameId);

            if (_isDependencyPublisher)
                scope.AddCollectionValueDependency(this, result);
        }

        /// <summary>
        /// Prepares the collection for a new set of count values. When the existing members are not
        /// kept, a new collection is made with room for count members (a bound array gets that
        /// length), so members can then be set by position; no member is created here. Dropping
        /// the old members counts as a change to the collection.
        /// </summary>
        public void InitializeValue(int count, bool keepExistingMembers, DependencyScope scope, long frameId)
        {
            if (keepExistingMembers)
            {
                EnsureCollection(count, scope, frameId);
                return;
            }

            ReplaceHeldCollection(CreateCollection(count, scope, frameId), scope, frameId);
            OnCollectionChanged(scope, frameId, new ValueStack());
        }

        /// <summary>
        /// Fills the collection from the values of an outside result: a bound collection takes them
        /// through its provider, an unbound one gets a member per value (a container value is
        /// added as it is, any other value becomes the bound object of a new member).
        /// </summary>
        public void SetValueFromExternalResult(object[] values, DependencyScope scope, long frameId, IValueStack stack)
        {
            var collection = EnsureCollection(values.Length, scope, frameId);

            if (collection.IsBound)
            {
                collection.SetMembersFromExternalResult(values, scope, frameId);
            }
            else
            {
                foreach (var value in values)
                {
                    var member = value as StateContainer;
                    if (member != null)
                        collection.Append(member, scope, frameId, stack);
                    else
                        collection.AddWithBoundObject(value, scope, frameId, stack);
                }
            }

            OnCollectionChanged(scope, frameId, stack);
        }

        /// <summary>
        /// Called by the held collection when a member was added or set; the change is handled as
        /// any other change to the members.
        /// </summary>
        public void OnCollectionChanged(StateContainer member, DependencyScope scope, long frameId, IValueStack stack)
        {
            OnCollectionChanged(scope, frameId, stack);
        }

        /// <summary>
        /// Called by the held collection after any change to its members. The element is marked
        /// current, and its value-change actions and dependents run as for any changed value.
        /// </summary>
        public void OnCollectionChanged(DependencyScope scope, long frameId, IValueStack stack)
        {
            HasBeenAssigned = true;

            SetCurrent(true, _cachedValue, scope, frameId, stack);
        }

        public override void SetTypedValue(StateCollection value, DependencyScope scope, long frameId, IValueStack stack)
        {
            var collectionChanged = !ReferenceEquals(_cachedValue, value);
            var valueChanged = IsDependencyStateUnknown || collectionChanged;

            if (collectionChanged)
            {
                ReplaceHeldCollection(value, scope, frameId);

                if (BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage)
                    _boundProvider.SetCollectionValue(_elementInfo, value?.BoundValue?.Value);
            }

            HasBeenAssigned = true;

            OnValueWrite(valueChanged, _cachedValue, scope, frameId, stack);
        }

        /// <summary>
        /// A bound collection pulls in changes made to the outside collection; when it changed, the
        /// change is handled like a collection change made by the engine.
        /// </summary>
        public override bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            var collection = _cachedValue;
            if (collection == null || !collection.IsBound)
                return false;

            var refreshed = collection.ReconcileBoundMemberChanges(this, scope, frameId);
            if (refreshed)
                OnCollectionChanged(scope, frameId, stack);

            return refreshed;
        }

        public override void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            base.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);

            if (recursive)
                _cachedValue?.ResetWorkingMemory(true, resetCheckpoint, scope, frameId);
        }

        /// <summary>
        /// The dependency records the member ids, so adding, removing or reordering members makes
        /// it dirty even though the collection instance stays the same.
        /// </summary>
        public override DependencyValue CreateDependencyValue(int sequenceId, DependencyRelationship relationship, object value)
        {
            var collection = (StateCollection)value;
            return new CollectionDependencyValue(sequenceId, this, relationship, collection != null ? collection.MemberIds : new Guid[0]);
        }

        protected override StateCollection Convert(object value)
        {
            var collection = value as StateCollection;
            if (collection != null || value == null)
                return collection;
            return base.Convert(value);
        }

        /// <summary>
        /// True when the bound parent holds a null array for this field.
        /// </summary>
        public bool IsBackedByNullArray()
        {
            return IsBound && _boundProvider.IsBackedByNullArray((IFieldInfo)_elementInfo);
        }

        public override Element ToSdkElement(IElementContext context)
        {
            if (Container.ContainerInfo.IsDecision)
                return new DecisionCollection(ContainerId, _elementInfo, context);

            if (_elementInfo.DataType.IsEntityCollection)
                return new EntityCollection(ContainerId, _elementInfo, context);

            return new ComplexCollection(ContainerId, _elementInfo, context);
        }

        /// <summary>
        /// Only an element of a container still in session state makes a new collection.
        /// </summary>
        private StateCollection EnsureCollection(int? initialCollectionCapacity, DependencyScope scope, long frameId)
        {
            if (_cachedValue == null && IsAlive)
                ReplaceHeldCollection(CreateCollection(initialCollectionCapacity, scope, frameId), scope, frameId);

            return _cachedValue;
        }

        private StateCollection CreateCollection(int? initialCollectionCapacity, DependencyScope scope, long frameId)
        {
            return scope.Engine.SessionState.CreateCollection(this, _boundProvider, null, initialCollectionCapacity, scope, frameId);
        }

        private void ReplaceHeldCollection(StateCollection value, DependencyScope scope, long frameId)
        {
            var oldValue = _cachedValue;
            _cachedValue = value;
            HasBeenAssigned = true;

            oldValue?.RemoveParentContext(this, scope, frameId);
            value?.AddParentContext(this, scope, frameId);
        }

        public override bool IsCollection
        {
            get { return true; }
        }
    }
}
