/*
 * Represents a state container itself as an executable, dependency-tracked element. It carries no
 * value of its own: GetValue returns null and SetValue throws. It counts completed executions,
 * holds the list of elements that depend on it, and delegates identity, execution bracketing and
 * activation checks to its StateContainer. CanExecute combines the container's own check with the
 * Finite execution cap and the activation setting from the container info. ToSdkElement maps the
 * container, or the child of a context container, to an SDK element chosen by its value class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Common.Utilities;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal class RootStateElement : IExecutableElement, IStateElement
    {
        private readonly StateContainer _container;
        /// <summary>
        /// Elements registered through AddDependent; SetDirty hands this list back as the set to
        /// propagate to.
        /// </summary>
        private readonly List<IStateElement> _dependsUponMe;
        /// <summary>
        /// Fixed at construction from the container id and container info id, so GetHashCode never
        /// changes for the element's lifetime.
        /// </summary>
        private readonly int _hash;
        private int _executionCount;

        /// <summary>
        /// Leaves every field null. Any member that touches the container fails on such an
        /// instance, so it only suits use as a reflection target.
        /// </summary>
        internal RootStateElement() { }

        public RootStateElement(StateContainer container)
        {
            _container = container;
            _dependsUponMe = new List<IStateElement>();
            _hash = HashCodeUtility.CombinePersistableHashCode(container.ContainerId.GetHashCode(), container.ContainerInfo.InfoId.GetHashCode());
        }

        /// <summary>
        /// Resets the execution count and dependents for a fresh run; the provider and settings
        /// arguments are not used.
        /// </summary>
        public void Initialize(IBoundStateProvider boundProvider, BoundStateSettings stateSettings)
        {
            _executionCount = 0;
            _dependsUponMe.Clear();
        }

        public void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId){ }

        #region IExecutableElement

        public bool CanGetValue => false;

        public AgendaSubRing CurrentSubRing
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The container is started before the engine checks its execution limiters.
        /// </summary>
        public void ExecuteStart(RuleEngine engine)
        {
            _container.ExecuteStart();

            engine.CheckExcutionLimiters();
        }

        public void ExecuteEnd()
        {
            // The count is incremented before the container finishes, so it already includes this
            // run when ExecuteEnd on the container runs.
            ++_executionCount;
            _container.ExecuteEnd();
        }

        /// <summary>
        /// Casts the container info directly, so a container whose info does not implement
        /// IExecutableInfo throws InvalidCastException here.
        /// </summary>
        public IExecutableInfo ExecutableInfo => (IExecutableInfo)_container.ContainerInfo;

        public int RingNumber => throw new NotSupportedException();

        public long IntraRingSequence => throw new NotSupportedException();
        public int ContainerLoadSequence => throw new NotSupportedException();

        public IEnumerable<DependencyRecord> GetValueDependencies()
        {
            throw new NotImplementedException();
        }

        public StateContainer Container => _container;

        /// <summary>
        /// Only the execution count is reset; the recursive, checkpoint and scope arguments have no
        /// effect on this element.
        /// </summary>
        public void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            _executionCount = 0;
        }

        public int GetExecutionCount()
        {
            return _executionCount;
        }

        public void StoreConditionResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {}

        public void StoreResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {}

        public void OnActivated()
        {}

        public bool CanExecute(DependencyScope scope)
        {
            var containerInfo = _container.ContainerInfo;
            // The container's own check runs first; if it fails, neither the count nor the
            // activation setting is examined.
            if (!_container.CanExecute(scope)) return false;

            var executableInfo = (IExecutableInfo)containerInfo;
            bool hasMaxExecutionLimit = false;
            int maxExecutionLimit = -1;
            // A cap applies only under the Finite model; for example, with MaxExecutionCount
            // 3, runs are allowed while the count is 0, 1 or 2.
            if (executableInfo.ExecutionModel == Repository.Infos.ExecutionModel.Finite)
            {
                hasMaxExecutionLimit = true;
                maxExecutionLimit = executableInfo.MaxExecutionCount;
            }
            bool passesExecutionCountCheck = !hasMaxExecutionLimit || _executionCount < maxExecutionLimit;
            // Any activation setting other than AlwaysActive or ActiveByDefault blocks execution.
            bool passesActivationCheck = executableInfo.ActivationSetting == ActivationSetting.AlwaysActive || executableInfo.ActivationSetting == ActivationSetting.ActiveByDefault;
            // For example, with a non-Finite model the count check passes, so an AlwaysActive
            // element can run no matter how often it has run.
            return passesExecutionCountCheck & passesActivationCheck;
        }

        #endregion
        #region IStateElement

        public string GetElementId()
        {
            return _container.GetElementId();
        }

        public string GetEntityId(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // For a complex collection member, the entity id is parsed out of the element id; for
            // any other container, the full element id is returned.
            return _container.ContainerInfo.ValueClass == ValueClass.ComplexCollectionMemberContainer
                ? ElementIdentifier.Parse(GetElementId()).EntityId.ToString()
                : _container.GetElementId();
        }

        public DependencyValue CreateDependencyValue(int sequenceId, DependencyRelationship relationship, object value)
        {
            throw new NotSupportedException();
        }

        public Element ToSdkElement(IElementContext context)
        {
            var container = _container;
            var elementId = container.ContainerId;
            var containerInfo = container.ContainerInfo;
            IContextContainerInfo contextContainerInfo;
            // A context container is swapped for the cached value of its context child container
            // field. The switch below then classifies that child, and the resulting id and info
            // come from the child.
            if (containerInfo.ValueClass == ValueClass.ContextContainer)
            {
                contextContainerInfo = (IContextContainerInfo)containerInfo;
                container = ((ContainerElement)container.GetElement(contextContainerInfo.ContextChildContainerFieldInfo)).GetCachedValue();
                elementId = container.ContainerId;
                containerInfo = container.ContainerInfo;
            }

            switch (containerInfo.ValueClass)
            {
                case ValueClass.EntityContainer:
                    {
                        return new Entity(elementId, containerInfo, context);
                    }
                case ValueClass.ComplexCollectionMemberContainer:
                    {
                        // The parent collection is resolved through the implicit parent's anchored
                        // collection field and converted to its SDK form first, because the member
                        // element is built against it.
                        var parentCollection = (ComplexCollection)container.GetImplicitParent().GetElement(containerInfo.AnchoredParentCollectionField).ToSdkElement(context);
                        // Single throws unless the container has exactly one parent context, and
                        // the cast expects that context to be a collection member context.
                        var parentContainerId = ((CollectionMemberContext)container.GetParentContexts().Single()).Id;

                        var complexMemberElement = new ComplexCollectionMember(elementId, containerInfo, parentCollection);
                        complexMemberElement.Initialize(parentContainerId);
                        return complexMemberElement;
                    }
                case ValueClass.ComplexFieldContainer:
                    {
                        var complexElement = (FieldContext)container.GetParentContexts().Single();
                        return ((ContainerElement)complexElement.Element).ToSdkElement(context);
                    }
                case ValueClass.IndependentRuleset:
                    {
                        var ruleSetInfo =
                            (IRuleSetInfo)
                            containerInfo.Values.SingleOrDefault(
                                vi => vi.Name == "Rules");
                        return new RuleSet(elementId, ruleSetInfo, context);
                    }
                default:
                    // Value classes not listed above produce no SDK element.
                    return null;
            }
        }

        public void ConditionalAgenda(DependencyScope scope, long frameId, IValueStack stack)
        {
            throw new NotSupportedException();
        }

        public void AddDependent(IStateElement dependent)
        {
            // Once the container is no longer connected to session state, registrations are
            // ignored. The list allows duplicates, and RemoveDependent drops only the first
            // matching entry.
            if (!IsAlive)
                return;
            _dependsUponMe.Add(dependent);
        }

        public void RemoveDependent(IStateElement dependent)
        {
            if (!IsAlive)
                return;
            _dependsUponMe.Remove(dependent);
        }

        public IEnumerable<IStateElement> SetDirty(bool stopIfAlreadyNotCurrent, Dependents collectedDependents, DependencyScope scope, long frameId)
        {
            // A disconnected element, or a caller asking to stop, gets an empty array. Otherwise
            // the instrumentation hook fires and the internal dependents list itself is returned,
            // not a copy.
            if (!IsAlive || stopIfAlreadyNotCurrent)
                return new IStateElement[0];
            scope.Engine.Instrument_ValueDirty(this, frameId);
            return _dependsUponMe;
        }

        public int InfoId => _container.ContainerInfo.InfoId;

        /// <summary>
        /// Always current and never dirty; the setters discard assignments, so IsNotCurrent is
        /// always false.
        /// </summary>
        public bool IsCurrent
        {
            get { return true; }
            set { }
        }

        public bool IsDirty
        {
            get { return false; }
            set { }
        }

        public bool IsDependencyStateUnknown => false;

        public bool HasBeenAssigned => false;

        public bool IsNotCurrent => !IsCurrent;

        public IValueInfo ElementInfo => null;

        public bool StoresBoundValueOnParent => false;

        public object GetValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            return null;
        }

        public void SetValue(object value, DependencyScope scope, long frameId, IValueStack stack)
        {
            throw new NotSupportedException();
        }

        public void SetIsInvalidFlag(bool value, DependencyScope scope, long frameId, IValueStack stack)
        {
            var field = _container.ContainerInfo.IsInvalidFieldInfo;
            // A container info without an invalid-flag field makes this a no-op; otherwise the
            // flag is written through that field's element.
            if (field != null)
                _container.GetElement(field).SetValue(value, scope, frameId, stack);
        }

        public void TrySetDefaultValue(Func<object> getValue, DependencyScope scope, long frameId, IValueStack stack)
        {
            throw new NotSupportedException();
        }

        public void ResetExecutionCount()
        {
            _executionCount = 0;
        }

        public void PersistDependencies(List<IStateElement> dependenciesToPersist, bool isDirtyFromAssignment, DependencyScope scope, long frameId, IValueStack stack)
        {
            throw new NotSupportedException();
        }

        public bool TryRefreshBoundValue(DependencyScope scope, long frameId, IValueStack stack)
        {
            return false;
        }

        #endregion
        #region Identity

        public bool IsAlive => _container.IsConnectedToSessionState;

        public Guid ContainerId => _container.ContainerId;

        #endregion
        #region IEquatable

        public bool Equals(IStateElement element)
        {
            if (element == null)
                return false;
            // Two elements match when their containers are the same reference or compare equal,
            // and their info ids match.
            bool container = ReferenceEquals(element.Container, _container) ||
                             element.Container.Equals(_container);

            return container && element.InfoId == InfoId;
        }

        #endregion
        #region Random Stuff

        public override bool Equals(object obj)
        {
            // Anything that is not a RootStateElement becomes null here and so compares unequal.
            return Equals(obj as RootStateElement);
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public bool IsPrimitive => false;

        public bool IsCollection => false;

        public bool IsRoot => true;

        public bool IsComplex => false;

        public bool IsContainerElement => false;

        public bool IsParentField => false;

        #endregion
    }
}
