/*
 * Holds one typed value for one info inside a state container and tracks whether that value is
 * current. Initialize chooses where the value lives (in _cachedValue, or in an object reached
 * through a bound provider) and must run before reads and writes. Reads trace the value and, for
 * publishers, register it as a dependency of whatever the scope is evaluating. Writes either
 * persist the scope's in-flight dependencies (for dependency owners) or mark the element current
 * and, on a change, sweep dirtiness breadth-first through the elements that depend on it. Equality
 * and hashing use the container and the info id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.SDK.Schema;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class StateElementBase<T> : IStateElement<T>, IAssignableElement, IEquatable<IStateElement>
    {
        /// <summary>
        /// Unknown means no write has settled the state since Initialize or ResetWorkingMemory.
        /// IsCurrent holds only for NotDirty, while IsNotCurrent is true for both Unknown and
        /// Dirty.
        /// </summary>
        private enum DependencyState : byte
        {
            Unknown,
            Dirty,
            NotDirty
        }

        protected readonly StateContainer _container;
        protected readonly IValueInfo _elementInfo;
        /// <summary>
        /// Fixed at construction from the container id and the info id, so it never changes while
        /// the element sits in other elements' dependent sets.
        /// </summary>
        private readonly int _hash;
        /// <summary>
        /// Elements that read this one and must be dirtied when it changes. It is filled through
        /// AddDependent and emptied on Uninitialize.
        /// </summary>
        protected readonly HashSet<IStateElement> _dependsUponMe;
        protected readonly object _cachedValueLock;
        private BoundStateValueBehavior _boundBehavior;
        private DependencyState _dependencyState;
        protected readonly bool _isDependencyOwner;
        protected readonly bool _isDependencyPublisher;
        protected IBoundStateProvider _boundProvider;
        protected T _cachedValue;
        protected BoundStateSettings _stateSettings;

        public virtual IEnumerable<DependencyRecord> GetValueDependencies()
        {
            yield break;
        }

        protected StateElementBase()
        {
        }

        protected StateElementBase(StateContainer container, IValueInfo info)
        {
            _container = container;
            _elementInfo = info;
            // The info is cast straight to IExecutableInfo, so constructing with an info that is
            // not one throws.
            _isDependencyOwner = ((IExecutableInfo)info).DependencyOwner;
            _isDependencyPublisher = ((IValueInfo)info).DependencyPublisher;

            _boundBehavior = BoundStateValueBehavior.Unbound;

            _dependsUponMe = new HashSet<IStateElement>();

            _hash = HashCodeUtility.CombinePersistableHashCode(container.ContainerId.GetHashCode(), this._elementInfo.InfoId);

            _cachedValueLock = new object();
        }

        /// <summary>
        /// The dependency state goes back to Unknown and the cache to default, so the first
        /// SetTypedValue after this always counts as a change.
        /// </summary>
        public virtual void Initialize(IBoundStateProvider boundProvider, BoundStateSettings stateSettings)
        {
            _boundBehavior = GetBoundStorageFlags(_elementInfo, boundProvider);
            _dependencyState = DependencyState.Unknown;

            _boundProvider = boundProvider;
            _stateSettings = stateSettings;

            _cachedValue = default(T);
            HasBeenAssigned = false;
        }

        public virtual void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId)
        {
            _dependsUponMe.Clear();
            _boundProvider = null;
            this._stateSettings = null;
        }

        /// <summary>
        /// Unbound elements and members using their authored bound type can always be read.
        /// Otherwise readability depends on whether the bound member can build a getter; the getter
        /// itself is discarded.
        /// </summary>
        public bool CanGetValue
        {
            get
            {
                if (BoundBehavior == BoundStateValueBehavior.Unbound || _boundProvider.BoundMember.UsesAuthoredBoundType)
                    return true;

                BoundGetterInfo getterInfo;
                return _boundProvider.BoundMember.TryMakeGetter(_elementInfo, _stateSettings, out getterInfo);
            }
        }

        /// <summary>
        /// The checks run in order and the first match wins. Example: a temp field whose type is an
        /// object-bound container gives BoundWithNoParentStorage and is read and written through
        /// _cachedValue, like Unbound. A temp field of any other type is Unbound. A non-system,
        /// non-temp field outside a mapped primitive collection gets BoundWithParentStorage.
        /// </summary>
        private static BoundStateValueBehavior GetBoundStorageFlags(IValueInfo valueInfo, IBoundStateProvider boundProvider)
        {
            if (boundProvider == null || !(valueInfo is IFieldInfo))
                return BoundStateValueBehavior.Unbound;

            var fieldInfo = (IFieldInfo)valueInfo;

            if (fieldInfo.IsSystemField)
                return BoundStateValueBehavior.Unbound;

            if (valueInfo.ParentContainer.IsMappedPrimitiveCollectionMember)
                // because of the way the runtime routes various calls through the code, we handle
                // the primitive collection cases in a special way through proxy instances.  so we
                // ignore any bound providers.  the bound provider hack is only honored when you're
                // binding directly to a bound provider (such as our entity state loader and 
                // retrieve operations).
                return BoundStateValueBehavior.BoundPrimitiveCollectionMember;

            if (valueInfo.IsMarkedAsTempField)
            {
                if (valueInfo.DataType.IsContainer && ((IContainerInfo) valueInfo.DataType).IsObjectBound)
                    return BoundStateValueBehavior.BoundWithNoParentStorage;

                return BoundStateValueBehavior.Unbound;
            }

            return BoundStateValueBehavior.BoundWithParentStorage;
        }

        /// <summary>
        /// BoundWithNoParentStorage is left out because its value is kept in the cache, not in the
        /// provider.
        /// </summary>
        protected bool IsBound
        {
            get
            {
                return BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage ||
                       BoundBehavior == BoundStateValueBehavior.BoundPrimitiveCollectionMember;
            }
        }

        protected virtual T Convert(object value)
        {
            return ImplicitCaster.Convert<T>(value);
        }

        /// <summary>
        /// Both sides are boxed so that a null check works for any T. Two nulls are equal, a single
        /// null is not, and otherwise T's own Equals decides; value types never take the null
        /// branches.
        /// </summary>
        protected virtual bool Equals(T one, T two)
        {
            var primitiveOne = (object)one;
            var primitiveTwo = (object)two;
            return ((primitiveOne == null && primitiveTwo == null) ||
                    (primitiveOne != null && primitiveTwo != null && one.Equals(two)));
        }

        /// <summary>
        /// Owners do not mark themselves current here. A non-rule-set owner persists the
        /// dependencies gathered in the scope, and a rule-set owner does nothing further. Every
        /// other element goes through SetCurrent.
        /// </summary>
        protected void OnValueWrite(bool valueChanged, T value, DependencyScope scope, long frameId, IValueStack valueStack)
        {
            scope.Engine.Instrument_ValueWrite(this, value, valueChanged, frameId);

            if (_isDependencyOwner)
            {
                if (!ElementInfo.IsRuleSet)
                    scope.PersistInFlightDependencies(frameId, valueStack);
            }
            else
                SetCurrent(valueChanged, value, scope, frameId, valueStack);
        }

        /// <summary>
        /// Only publishers are recorded as dependencies; other elements are traced and nothing
        /// more.
        /// </summary>
        protected virtual void OnValueRead(T result, DependencyScope scope, long frameId)
        {
            scope.Engine.TraceConsumer.TraceValueRead(this, result, frameId);

            if (_isDependencyPublisher)
                scope.AddValueDependency(this, result);
        }

        /// <summary>
        /// The element is marked current even when the value did not change. Value-change actions
        /// and the dirty cascade run only on a change, with the actions first.
        /// </summary>
        protected void SetCurrent(bool valueChanged, object newValue, DependencyScope scope, long frameId, IValueStack stack)
        {
            IsCurrent = true;

            if (!valueChanged)
                return;

            if (_elementInfo.OnValueChangedActions_HasMembers == true)
                scope.Engine.DelegateCache.GetValueChangeCascadeFunction(_elementInfo, scope.Engine)(_container, scope, frameId, stack);

            DirtyDependents(scope, frameId, stack);
        }

        /// <summary>
        /// Sweeps dependents breadth-first. Example with A read by B and B read by C: pass one
        /// dirties B, whose SetDirty returns {C}; pass two dirties C and returns its dependents;
        /// the loop ends when a pass returns none. Passing stopIfAlreadyNotCurrent true makes an
        /// already-dirty element return nothing, which stops cycles. Reconcile runs once, after the
        /// whole sweep.
        /// </summary>
        protected void DirtyDependents(DependencyScope scope, long frameId, IValueStack stack)
        {
            if(_dependsUponMe.Count <= 0)
                return;

            // We delay dependency picking until the conclusion of the dependency sweep of _dependsUponMe -- if anything
            // wants to undo the dependency relationship, they can via IStateElement.IsDirty.
            var dependents = new Dependents();

            // Works on a copy, so the loop never enumerates the live set it was seeded from.
            HashSet<IStateElement> recursionList = new HashSet<IStateElement>(_dependsUponMe);

            var subList = new HashSet<IStateElement>();

            // Cascade dirty flag out -- pick dependents at the end of this sweep before passing control back up the call stack
            while (recursionList.Count > 0)
            {
                foreach (var dependent in recursionList)
                {
                    // Dependents decides whether each element is handled in this sweep.
                    if (dependents.ShouldProcess(dependent))
                    {
                        foreach (var subDependent in dependent.SetDirty(true, dependents, scope, frameId))
                            subList.Add(subDependent);
                    }
                }

                recursionList = subList;

                subList = new HashSet<IStateElement>();
            }

            dependents.Reconcile(scope, frameId, stack);
        }

        public BoundStateValueBehavior BoundBehavior
        {
            get
            {
                return _boundBehavior;
            }
        }

        /// <summary>
        /// A disconnected element reports a change without reading. Otherwise the comparison goes
        /// through GetTypedValue, so the read is traced and may register a dependency; in
        /// ExecutableStateElement it may also trigger a run.
        /// </summary>
        public virtual bool HasChanged(DependencyScope scope, long frameId, IValueStack valueStack, T value)
        {
            if (this.IsAlive == false)
                return true;

            var originalValue = GetTypedValue(scope, frameId, valueStack);
            var changed = !Equals(originalValue, value);
            return changed;
        }

        public virtual string GetElementId()
        {
            return ElementIdentifier.FormatValuePath(_container.GetElementId(), _elementInfo.RightHandElementId);
        }

        /// <summary>
        /// The entity id is taken from the parsed element id, not from the scope.
        /// </summary>
        public virtual string GetEntityId(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            return ElementIdentifier.Parse(GetElementId()).EntityId.ToString();
        }

        /// <summary>
        /// Only publishers bracket an assignment in the scope; EndAssignmentDependency closes the
        /// bracket with the assigned value.
        /// </summary>
        public virtual void BeginAssignmentDependency(DependencyScope scope, long frameId)
        {
            if (_isDependencyPublisher == false)
                return;

            scope.BeginValueAssignment(this);
        }

        public virtual void EndAssignmentDependency(object assignedValue, DependencyScope scope, long frameId)
        {
            if (_isDependencyPublisher == false)
                return;

            scope.EndValueAssignment(assignedValue);
        }

        /// <summary>
        /// Only the dependency state is reset; the cached value stays until it is written.
        /// </summary>
        public virtual void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            _dependencyState = DependencyState.Unknown;
        }

        public T GetCachedValue()
        {
            return _cachedValue;
        }

        /// <summary>
        /// Only an Unknown state is settled here: owners become Dirty and so need a run, while
        /// other elements become current. A state already Dirty or NotDirty is kept, and the
        /// variant below never touches the state.
        /// </summary>
        public void SetCachedValue(object value)
        {
            _cachedValue = Convert(value);
            HasBeenAssigned = true;

            if (_dependencyState == DependencyState.Unknown)
                IsDirty = _isDependencyOwner;
        }

        public void SetCachedValueWithoutUpdatingDirtyStatus(object value)
        {
            _cachedValue = Convert(value);
            HasBeenAssigned = true;
        }

        /// <summary>
        /// Unbound and no-parent-storage elements read the cache. Bound ones read from the
        /// provider, which is told whether the dependency state is known yet, and the result is
        /// converted to T. Any other behaviour yields default(T), and every path then goes through
        /// OnValueRead.
        /// </summary>
        public virtual T GetTypedValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            T result;

            switch (BoundBehavior)
            {
                case BoundStateValueBehavior.Unbound:
                case BoundStateValueBehavior.BoundWithNoParentStorage:
                    result = _cachedValue;
                    break;
                case BoundStateValueBehavior.BoundWithParentStorage:
                case BoundStateValueBehavior.BoundPrimitiveCollectionMember:
                    // Try to get the value from our bound object instance
                    result = Convert(_boundProvider.GetPrimitiveValue<T>(_elementInfo, _dependencyState != DependencyState.Unknown, this));
                    break;
                default:
                    result = default(T);
                    break;
            }

            OnValueRead(result, scope, frameId);

            return result;
        }

        public object GetValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            return GetTypedValue(scope, frameId, valueStack);
        }

        public void SetValue(object value, DependencyScope scope, long frameId, IValueStack stack)
        {
            SetTypedValue(Convert(value), scope, frameId, stack);
        }

        /// <summary>
        /// Only fields that have an IsInvalidFieldInfo carry a flag; the value is written to that
        /// sibling element in the same container. Other elements ignore the call.
        /// </summary>
        public void SetIsInvalidFlag(bool value, DependencyScope scope, long frameId, IValueStack stack)
        {
            var fieldInfo = _elementInfo as IFieldInfo;

            if(fieldInfo?.IsInvalidFieldInfo != null)
                _container.GetElement(fieldInfo.IsInvalidFieldInfo).SetValue(value, scope, frameId, stack);
        }

        /// <summary>
        /// The first write after Initialize or a reset always counts as changed, even if it equals
        /// the cached value, so dependents are swept; after that, only a value that differs under
        /// Equals counts. Bound writes go to the provider and leave _cachedValue as it was, and
        /// OnValueWrite runs whether or not anything changed.
        /// </summary>
        public virtual void SetTypedValue(T value, DependencyScope scope, long frameId, IValueStack stack)
        {
            var valueChanged = _dependencyState == DependencyState.Unknown || !Equals(_cachedValue, value);

            if (valueChanged)
            {
                // Set the value on our bound object instance, if applicable
                switch (BoundBehavior)
                {
                    case BoundStateValueBehavior.Unbound:
                    case BoundStateValueBehavior.BoundWithNoParentStorage:
                        _cachedValue = value;
                        HasBeenAssigned = true;
                        break;
                    case BoundStateValueBehavior.BoundWithParentStorage:
                    case BoundStateValueBehavior.BoundPrimitiveCollectionMember:
                        _boundProvider.SetPrimitiveValue<T>(_elementInfo, value, this);
                        break;
                }
            }

            OnValueWrite(valueChanged, _cachedValue, scope, frameId, stack);
        }

        /// <summary>
        /// A bound element takes the default only when the provider holds no value; an unbound one
        /// only while its dependency state is Unknown. Example: once an unbound element has been
        /// written, the default is ignored until ResetWorkingMemory.
        /// </summary>
        public virtual void TrySetDefaultValue(Func<object> getDefaultValue, DependencyScope scope, long frameId, IValueStack stack)
        {
            if (IsBound)
            {
                if (_boundProvider.HasValue(_elementInfo))
                    return;
            }
            else if (IsDependencyStateUnknown == false)
                return;

            SetValue(getDefaultValue(), scope, frameId, stack);
        }

        /// <summary>
        /// Returns nothing for a disconnected element, for one already not current when the caller
        /// stops there, and for infos set to IgnoreMarkDirty. Otherwise the element is marked dirty
        /// and its live dependent set is returned for the next pass.
        /// </summary>
        public virtual IEnumerable<IStateElement> SetDirty(bool stopIfAlreadyNotCurrent, Dependents collectedDependents, DependencyScope scope, long frameId)
        {
            if (this.IsAlive == false || stopIfAlreadyNotCurrent == true && IsNotCurrent == true || this._elementInfo.MarkDirtyBehavior == MarkDirtyBehavior.IgnoreMarkDirty)
                return new IStateElement[0];
            scope.Engine.Instrument_ValueDirty(this, frameId);
            IsDirty = true;
            return _dependsUponMe;
        }

        /// <summary>
        /// Ignored while the container is disconnected; the set absorbs duplicates.
        /// </summary>
        public void AddDependent(IStateElement dependent)
        {
            if (this.IsAlive == false)
                return;

            _dependsUponMe.Add(dependent);
        }

        public void RemoveDependent(IStateElement dependent)
        {
            if (this.IsAlive == false)
                return;

            _dependsUponMe.Remove(dependent);
        }

        /// <summary>
        /// Setting false makes the state Dirty. Neither this setter nor the IsDirty setter ever
        /// restores Unknown.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return this.IsNotCurrent == false;
            }
            set
            {
                _dependencyState = value == true ? DependencyState.NotDirty : DependencyState.Dirty;
            }
        }

        /// <summary>
        /// Setting false makes the state NotDirty, which is the same as marking the element
        /// current.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                return (_dependencyState == DependencyState.Dirty);
            }
            set
            {
                _dependencyState = value == true ? DependencyState.Dirty : DependencyState.NotDirty;
            }
        }

        public bool IsDependencyStateUnknown
        {
            get
            {
                return this._dependencyState == DependencyState.Unknown;

            }
        }
        public bool HasBeenAssigned { get; protected set; }

        public bool IsNotCurrent
        {
            get
            {
                return _dependencyState != DependencyState.NotDirty;
            }
        }

        public IValueInfo ElementInfo
        {
            get
            {
                return _elementInfo;
            }
        }

        public virtual Element ToSdkElement(IElementContext context)
        {
            if (Container.ContainerInfo.IsDecision == true)
                return new DecisionField(ContainerId, _elementInfo, context);

            if (_elementInfo.DataType.ValueClass == ValueClass.Primitive)
                return new PrimitiveField(ContainerId, _elementInfo, context);

            return null;
        }

        /// <summary>
        /// Only bound elements can refresh; unbound ones always return false. The result is true
        /// only when the provider's value differs from the cache, and then the cache is replaced,
        /// the assignment is registered, and SetCurrent with valueChanged true cascades to
        /// dependents.
        /// </summary>
        public virtual bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            var refreshed = false;

            if (BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage || BoundBehavior == BoundStateValueBehavior.BoundPrimitiveCollectionMember)
            {
                // Note! This method is used by DynamicProperty evaluation to write it's db results from execution back into our entity state.  The state object is initially created with
                // default null value set in the GetBoundPrimitiveValue method, which actually precalculateds some metadata for ads-graph operations.
                // The part in question is the SetPrimitiveValue call.  We removed it because we don't want to chew up some time if it's unnecessary, and we also don't want a value set to
                // null by default at that point causing the state element lookup process to stop, stop... and default our value, overwriting the value we just aqcuired from the DB.

                var originalValue = _cachedValue;
                var newValue = Convert(_boundProvider.GetUninitializedPrimitiveValueWithoutSetting(_elementInfo));

                refreshed = !Object.Equals(newValue, originalValue);

                if (refreshed)
                {
                    // To avoid unnecessary update from memory to state object DelayedValueUpdate (DVU), we need to register this as a DVU assignment, so the value is set on the entity-from-state
                    // but not on the entity that was involved in execution to set off the call to this method.
                    _cachedValue = newValue;
                    HasBeenAssigned = true;
                    scope.RegisterInlineAssignment(this, newValue);
                    SetCurrent(true, newValue, scope, frameId, stack);

                    scope.Engine.Instrument_ValueWrite(this, newValue, true, frameId);
                }
            }

            return refreshed;
        }

        /// <summary>
        /// Registers the cached value as it stands, without reading the provider.
        /// </summary>
        public void RegisterAssignmentFromExternalResult(DependencyScope scope, long frameId)
        {
            scope.RegisterInlineAssignment(this, _cachedValue);
        }

        public override string ToString()
        {
            return this.GetType().Name + ": " + GetElementId();
        }

        /// <summary>
        /// The value is cast to T, so a value of another type throws.
        /// </summary>
        public virtual DependencyValue CreateDependencyValue(int sequenceId, DependencyRelationship relationship, object value)
        {
            return new DependencyValue<T>(sequenceId, this, relationship, (T)value);
        }

        /// <summary>
        /// Many operations here return early when this is false.
        /// </summary>
        public bool IsAlive
        {
            get
            {
                return _container.IsConnectedToSessionState;
            }
        }

        public virtual StateContainer Container
        {
            get
            {
                return _container;
            }
        }

        public virtual Guid ContainerId
        {
            get
            {
                return _container.ContainerId;
            }
        }

        public virtual int InfoId
        {
            get
            {
                return this._elementInfo.InfoId;
            }
        }

        /// <summary>
        /// Two elements are equal when their containers are equal and their info ids match. The
        /// object overload defers to this, so any object that is not an IStateElement compares
        /// unequal.
        /// </summary>
        public virtual bool Equals(IStateElement element)
        {
            if (element == null)
                return false;

            return element.Container.Equals(_container) && element.InfoId == this._elementInfo.InfoId;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IStateElement);
        }
        public override int GetHashCode()
        {
            return _hash;
        }

        #region Pivotal Visitor Implementations
        /// <summary>
        /// The base class answers false for each of these; they are virtual.
        /// </summary>
        public virtual bool IsPrimitive
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsCollection
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsRoot
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsComplex
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsContainerElement
        {
            get
            {
                return false;
            }
        }

        public virtual bool IsParentField
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
