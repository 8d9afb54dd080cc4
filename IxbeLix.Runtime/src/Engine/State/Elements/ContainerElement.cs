using System;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.SDK.Schema;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    /// <summary>
    /// A field, parameter or variable whose value is another container. Assigning a container
    /// links this element to it as a parent context, and replacing or clearing the value unlinks
    /// it again. The implicit parent field of a container holds its parent without such a link.
    /// </summary>
    internal class ContainerElement : StateElementBase<StateContainer>
    {
        private readonly bool _isParentField;

        public ContainerElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
            var parentFieldInfo = container.ContainerInfo.ParentContainerFieldInfo;
            _isParentField = parentFieldInfo != null && parentFieldInfo.InfoId == info.InfoId;
        }

        /// <summary>
        /// Used instead of Uninitialize and Initialize when a container's values are reinitialized:
        /// the parent field keeps the parent it holds and only takes the new provider.
        /// </summary>
        public void InitializeParentField(IBoundStateProvider boundProvider)
        {
            _boundProvider = boundProvider;
        }

        /// <summary>
        /// Unlinks the held container, unless the session is ending (every container goes then)
        /// or this is the parent field, which never linked it.
        /// </summary>
        public override void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId)
        {
            var heldContainer = _cachedValue;
            _cachedValue = null;

            if (heldContainer != null && !sessionEnd && !_isParentField)
                heldContainer.RemoveParentContext(this, scope, frameId);

            base.Uninitialize(sessionEnd, scope, frameId);
        }

        /// <summary>
        /// A container held in a bound parent is built on the first read from the bound object
        /// the parent holds, and linked to this element, while the parent is in session state.
        /// Any other complex field gets its own container on the first read, so it is always there.
        /// </summary>
        public override StateContainer GetTypedValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            if (_cachedValue == null && IsAlive && BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage)
            {
                var boundObject = _boundProvider.GetContainerValue(_elementInfo);
                if (boundObject != null)
                    ReplaceHeldContainer(CreateContainerForBoundObject(boundObject, scope, frameId), scope, frameId);
            }
            else if (_cachedValue == null && IsAlive && IsComplex && !_isParentField)
                ReplaceHeldContainer(_container.CreateChildContainer(_elementInfo, null, scope, frameId), scope, frameId);

            OnValueRead(_cachedValue, scope, frameId);

            return _cachedValue;
        }

        public override void SetTypedValue(StateContainer value, DependencyScope scope, long frameId, IValueStack stack)
        {
            // As in the base, the first write after Unknown counts as a change, but the parent
            // links only move when a different container is held.
            var containerChanged = !Equals(_cachedValue, value);
            var valueChanged = IsDependencyStateUnknown || containerChanged;

            if (containerChanged)
            {
                ReplaceHeldContainer(value, scope, frameId);

                if (BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage)
                    _boundProvider.SetContainerValue(_elementInfo, value?.BoundValue?.Value);
            }

            HasBeenAssigned = true;

            OnValueWrite(valueChanged, _cachedValue, scope, frameId, stack);
        }

        /// <summary>
        /// A bound parent whose object now holds another child object (or none) gets the matching
        /// container; the change is registered like an inline assignment.
        /// </summary>
        public override bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            if (BoundBehavior != BoundStateValueBehavior.BoundWithParentStorage)
                return false;

            var boundObject = _boundProvider.GetContainerValue(_elementInfo);
            var unchanged = _cachedValue == null ? boundObject == null : _cachedValue.IsSameBoundValue(boundObject);
            if (unchanged)
                return false;

            var newValue = boundObject == null ? null : CreateContainerForBoundObject(boundObject, scope, frameId);
            ReplaceHeldContainer(newValue, scope, frameId);
            scope.RegisterInlineAssignment(this, newValue);
            SetCurrent(true, newValue, scope, frameId, stack);

            scope.Engine.Instrument_ValueWrite(this, newValue, true, frameId);

            return true;
        }

        public override void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            base.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);

            if (recursive && !_isParentField)
                _cachedValue?.ResetWorkingMemory(true, resetCheckpoint, scope, frameId);
        }

        protected override StateContainer Convert(object value)
        {
            var container = value as StateContainer;
            if (container != null || value == null)
                return container;
            return base.Convert(value);
        }

        /// <summary>
        /// True when the held container was handed in through the SDK as a root entity.
        /// </summary>
        public bool IsRootedToSdk
        {
            get { return _cachedValue != null && _cachedValue.IsRootedToSdk; }
        }

        public override Element ToSdkElement(IElementContext context)
        {
            if (_elementInfo is IRuleSetParameterInfo)
                return new EntityRuleSetParameter(ContainerId, _elementInfo, context);

            if (Container.ContainerInfo.IsDecision)
                return new DecisionField(ContainerId, _elementInfo, context);

            if (_elementInfo.DataType.IsComplex)
                return new ComplexField(ContainerId, _elementInfo, context);

            return new EntityField(ContainerId, _elementInfo, context);
        }

        private StateContainer CreateContainerForBoundObject(object boundObject, DependencyScope scope, long frameId)
        {
            return scope.Engine.SessionState.CreateContainer((IContainerInfo) _elementInfo.DataType, scope, frameId, EntityOrigin.Internal, boundObject, null, false, true, _container.CreateByScopeId);
        }

        private void ReplaceHeldContainer(StateContainer value, DependencyScope scope, long frameId)
        {
            var oldValue = _cachedValue;
            _cachedValue = value;
            HasBeenAssigned = true;

            if (_isParentField)
                return;

            oldValue?.RemoveParentContext(this, scope, frameId);
            value?.AddParentContext(this, scope, frameId);
        }

        public override bool IsContainerElement
        {
            get { return true; }
        }

        public override bool IsComplex
        {
            get { return _elementInfo.DataType.IsComplex; }
        }

        public override bool IsParentField
        {
            get { return _isParentField; }
        }
    }
}
