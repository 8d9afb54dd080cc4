/*
 * Runs one rule, rule set or calculated field as an agenda item, and keeps the dependency
 * bookkeeping that lets the engine rerun it only when needed. ExecuteStart and ExecuteEnd bracket
 * each run: the first rejects re-entry and the second counts the run, and CanExecute compares that
 * count with a finite limit. After a run, PersistDependencies either records the elements read
 * during it and registers this element as their dependent, or drops them and cascades dirtiness
 * when an assignment dirtied the run. When a source changes, SetDirty either queues the element
 * directly or hands it to conditional re-evaluation, where ConditionalAgenda decides whether to
 * queue it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using IxbeLix.Repository.Infos;
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.SDK.Schema;

namespace IxbeLix.Runtime.Engine.State.Elements
{
    internal abstract class ExecutableStateElement<TValue> : StateElementBase<TValue>, IExecutableElement, IAgendaItem
    {
        protected ExecutableStateElement(StateContainer container, IValueInfo info)
            : base(container, info)
        {
        }

        /// <summary>
        /// Calls the base first, which picks the bound behaviour and sets the dependency state to
        /// Unknown. It then clears the execution bookkeeping, so a reused element starts with no
        /// recorded sources, no sub-ring, no run in progress and a count of zero.
        /// </summary>
        public override void Initialize(IBoundStateProvider boundProvider, BoundStateSettings stateSettings)
        {
            base.Initialize(boundProvider, stateSettings);
            _dependsOn = null;
            _currentSubRing = null;
            _isExecuting = false;
            _executionCount = 0;
        }

        /// <summary>
        /// Drops the recorded source list; the base clears the set of elements that depend on this
        /// one.
        /// </summary>
        public override void Uninitialize(bool sessionEnd, DependencyScope scope, long frameId)
        {
            base.Uninitialize(sessionEnd, scope, frameId);
            _dependsOn = null;
        }

        #region IExecutableElement Members

        /// <summary>
        /// Must be paired with ExecuteEnd. A second ExecuteStart before ExecuteEnd means the
        /// element was asked to run from inside its own run, and that is reported as a circular
        /// execution error before any state changes.
        /// </summary>
        public virtual void ExecuteStart(RuleEngine engine)
        {
            if (_isExecuting)
                throw EngineExceptionFactory.CircularExecutionError(ExecutableInfo.FullName);

            _isExecuting = true;

            engine.CheckExcutionLimiters();
        }

        /// <summary>
        /// The count incremented here is what CanExecute compares with MaxExecutionCount. It goes
        /// back to zero only through ResetExecutionCount, Initialize or ResetWorkingMemory.
        /// </summary>
        public virtual void ExecuteEnd()
        {
            _isExecuting = false;

            _executionCount++;
        }

        public IExecutableInfo ExecutableInfo
        {
            get
            {
                return _elementInfo;
            }
        }

        /// <summary>
        /// Reading a calculated field that is not current, outside an idle session, first makes the
        /// engine execute it, so the base read returns a fresh value. While the session is idle,
        /// the cached or bound value is returned as it stands.
        /// </summary>
        public override TValue GetTypedValue(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            if (this._elementInfo.IsCalculatedField && (this.IsNotCurrent && !scope.Engine.SessionState.IsIdle))
            {
                scope.Engine.ExecuteElement(this, scope, valueStack, frameId);
            }
            return base.GetTypedValue(scope, frameId, valueStack);
        }

        public void ResetExecutionCount()
        {
            _executionCount = 0;
        }

        /// <summary>
        /// For plain stored elements (not calculated, transient, container or collection), the
        /// value is overwritten with false through SetValue, which converts it to TValue. The base
        /// reset runs last and sets the dependency state back to Unknown, so the state left by that
        /// write does not survive and the next write counts as a change.
        /// </summary>
        public override void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
        {
            ValueStack stack = new ValueStack();
            if (((!this._elementInfo.IsCalculatedField && !this._elementInfo.IsTransientState) && !this._elementInfo.DataType.IsContainer) && !this._elementInfo.DataType.IsCollection)
            {
                this.SetValue(false, scope, frameId, stack);
            }
            _executionCount = 0;
            base.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);
        }

        public int RingNumber
        {
            get
            {
                return _elementInfo.RingNumber;
            }
        }

        public long IntraRingSequence
        {
            get
            {
                return _elementInfo.IntraRingSequence;
            }
        }

        public int ContainerLoadSequence
        {
            get
            {
                return Container.LoadSequence;
            }
        }

        IExecutableElement IAgendaItem.Element
        {
            get
            {
                return this;
            }
        }

        public void AgendaExecutionComplete(int ringNumber)
        {
        }

        #endregion

        /// <summary>
        /// Number of completed runs since the last reset.
        /// </summary>
        protected int _executionCount;
        /// <summary>
        /// Elements read during the last run, kept as the same list object passed to
        /// PersistDependencies. It is null before the first run and after an assignment dirtied the
        /// element.
        /// </summary>
        private List<IStateElement> _dependsOn;
        private AgendaSubRing _currentSubRing;
        /// <summary>
        /// True between ExecuteStart and ExecuteEnd; this is how circular execution is detected.
        /// </summary>
        private bool _isExecuting;

        # region IAgendaItem Members

        /// <summary>
        /// Yields one record per distinct source, with this element as the dependent, so a source
        /// read twice during a run is reported once. Yields nothing when no list is held.
        /// </summary>
        public override IEnumerable<DependencyRecord> GetValueDependencies()
        {
            if (_dependsOn == null)
                yield break;

            foreach (IStateElement element in _dependsOn.Distinct())
                yield return new DependencyRecord(element, this);
        }

        public AgendaSubRing CurrentSubRing
        {
            get
            {
                return _currentSubRing;
            }
            set
            {
                this._currentSubRing = value;
            }
        }

        #endregion

        public int GetExecutionCount()
        {
            return this._executionCount;
        }

        /// <summary>
        /// Returns false for a current dependency owner, for a finite element that has used up
        /// its limit (a limit of 0 blocks every run), and for an inactive rule set. Other elements
        /// run only when their activation is ActiveByDefault or AlwaysActive.
        /// </summary>
        public bool CanExecute(DependencyScope scope)
        {
            if (_isDependencyOwner && IsCurrent)
                return false;    // if we're asked to execute, basically we're saying this is stale

            var hasExecutionLimiter = false;
            var maxAllowableExecutions = -1;

            if (_elementInfo.ExecutionModel == ExecutionModel.Finite)
            {
                hasExecutionLimiter = true;
                maxAllowableExecutions = _elementInfo.MaxExecutionCount;
            }

            // Example: with MaxExecutionCount 2, two ExecuteEnd calls bring the count to 2, and
            // the element is refused from then on until its count is reset.
            if (hasExecutionLimiter && _executionCount >= maxAllowableExecutions)
                return false;

            // If it's not a ruleset, then we are executing because it needs to be.
            if (!(_elementInfo is IRuleSetInfo))
                return _elementInfo.ActivationSetting == ActivationSetting.ActiveByDefault || _elementInfo.ActivationSetting == ActivationSetting.AlwaysActive;

            // if it is a ruleset -- if we're not active then we DQ
            return scope.Engine.SessionState.IsRuleSetActive(Container, (IRuleSetInfo) _elementInfo);
        }

        public virtual void StoreConditionResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {
            SetValue(result, scope, frameId, stack);
        }

        /// <summary>
        /// Unlike StoreConditionResult, which always writes, this keeps the result only when the
        /// info asks for it.
        /// </summary>
        public virtual void StoreResult(bool result, DependencyScope scope, long frameId, IValueStack stack)
        {
            if (_elementInfo.StoresExecutionResult == true)
                SetValue(result, scope, frameId, stack);
        }

        /// <summary>
        /// Dependency owners become Dirty, so they are treated as needing a run; every other
        /// element becomes current.
        /// </summary>
        public void OnActivated()
        {
            IsDirty = _isDependencyOwner;
        }

        public void PersistDependencies(List<IStateElement> dependenciesToPersist, bool isDirtyFromAssignment, DependencyScope scope, long frameId, IValueStack stack)
        {
            // Every earlier source first forgets this element, so an edge left from the previous
            // run cannot dirty it again.
            if (_dependsOn != null)
                for (int i = 0; i < _dependsOn.Count; i++)
                    _dependsOn[i].RemoveDependent(this);

            if (isDirtyFromAssignment)
            {
                _dependsOn = null;

                var dependents = new Dependents();
                // Passing false for stopIfAlreadyNotCurrent applies the mark even if the element
                // is already not current. The collected dependents are reconciled, or, when none
                // need it, this element's own dependents are dirtied.
                SetDirty(false, dependents, scope, frameId);

                if (dependents.NeedsReconciliation)
                    dependents.Reconcile(scope, frameId, stack);
                else
                    DirtyDependents(scope, frameId, stack);
            }
            else
            {
                // The new list is kept by reference, and this element is added as a dependent of
                // each source; duplicates collapse in each source's set. SetCurrent with
                // valueChanged true then runs value-change actions and dirties dependents.
                _dependsOn = dependenciesToPersist;

                for (int i = 0; i < _dependsOn.Count; i++)
                    _dependsOn[i].AddDependent(this);

                SetCurrent(true, _cachedValue, scope, frameId, stack);
            }
        }

        /// <summary>
        /// The checks run in a fixed order, so an info matching several of them takes the first
        /// match. A rule-set parameter wins over a classification, a calculated field over a rule
        /// set, and a rule set over plain logic. A rule set inside a context container maps to
        /// ContextRuleSet, and any other info gives null.
        /// </summary>
        public override Element ToSdkElement(IElementContext context)
        {
            if (_elementInfo is IRuleSetParameterInfo)
                return new PrimitiveRuleSetParameter(ContainerId, _elementInfo, context);

            if (_elementInfo is IClassificationInfo)
                return new Classification(ContainerId, _elementInfo, context);

            if (_elementInfo.IsCalculatedField)
                return new PrimitiveField(ContainerId, _elementInfo, context);
            
            if (_elementInfo is IRuleSetInfo)
            {
                if(this.Container.ContainerInfo.ValueClass != ValueClass.ContextContainer)
                    return new RuleSet(ContainerId, _elementInfo, context);
                
                return new ContextRuleSet(ContainerId, _elementInfo, context);
            }

            if (_elementInfo is ILogicInfo)
                return new Rule(ContainerId, _elementInfo, context);

            Debug.Fail("exeuctable elements unknown type.");

            return null;
        }

        /// <summary>
        /// Re-evaluates an optimized condition with a scope that records no dependencies. The
        /// element is queued when the result differs from the cached value, and always while the
        /// session is idle, because calculated fields are not recomputed then and the result may be
        /// stale; queued, the rule is evaluated again before its actions.
        /// </summary>
        public void ConditionalAgenda(DependencyScope scope, long frameId, IValueStack valueStack)
        {
            // The direct cast throws when the info is not an optimized rule, so this path only
            // suits elements whose info is one.
            var info = (IOptimizedRuleInfo)_elementInfo;

            var previousValue = _cachedValue;

            var newValue = scope.Engine.DelegateCache.GetOptimizedConditionEvaluationDelegate<TValue>(info, scope.Engine)(this.Container, scope.CreateNoDepsScope(), frameId, valueStack);

            // Comparison uses object.Equals on the boxed values. Example: a cached true and a new
            // true in a running session return here without touching the agenda.
            if (object.Equals(previousValue, newValue) && !scope.Engine.SessionState.IsIdle)
                return;

            scope.Engine.Instrument_ValueDirty(this, frameId);

            IsDirty = true;

            scope.Engine.SessionState.AddToAgenda(this);
        }

        /// <summary>
        /// With MarkDependentsAndAgenda behaviour the element is queued on the agenda and its
        /// dependents are returned for the cascade. Any other behaviour defers to conditional
        /// re-evaluation and returns no dependents.
        /// </summary>
        public override IEnumerable<IStateElement> SetDirty(bool stopIfAlreadyNotCurrent, Dependents collectedDependents, DependencyScope scope, long frameId)
        {
            // Returns nothing when the container is disconnected, or when the caller stops at
            // elements already not current; the latter ends a cascade at elements already dirtied.
            // Unlike the base, IgnoreMarkDirty is not checked here.
            if (this.IsAlive == false || (stopIfAlreadyNotCurrent == true && this.IsNotCurrent == true))
                return new IStateElement[0];

            if (this._elementInfo.MarkDirtyBehavior == MarkDirtyBehavior.MarkDependentsAndAgenda)
            {
                scope.Engine.Instrument_ValueDirty(this, frameId);
                this.IsDirty = true;
                scope.Engine.SessionState.AddToAgenda(this);
                // The live set of this element's dependents is returned, not a copy.
                return this._dependsUponMe;
            }

            collectedDependents.AddConditionalAgendaDependent(this);
            return new IStateElement[0];
        }
    }
}
