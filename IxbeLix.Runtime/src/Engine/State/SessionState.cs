/*
 * Holds all per-session rule engine state: state containers indexed three ways (by container Guid,
 * by instance id string, and by container type name with lookup by bound value or load sequence),
 * plus notifications, validations, ruleset and category activations, the ring-based agenda and the
 * last execution log. The nested Expressions class builds expression-tree calls that let compiled
 * rule code call this session's instance methods through the compile context's session state
 * expression. Containers enter through CreateContainer, which reuses an existing bound entity
 * container when it can, and otherwise registers a new one and queues it on the agenda.
 * RemoveContainerFromSession, Reset and Dispose take containers back out of every index.
 * BeginExecution and EndExecution bracket a run using the idle flag, and EndExecution queues every
 * container for PrepareForNextExecute.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Providers;

namespace IxbeLix.Runtime.Engine.State
{
	/// <summary>
	/// Container for all state in a rule session
	/// </summary>
	internal class SessionState
	{
		#region Expressions

		/// <summary>
		/// Compile helper expressions
		/// </summary>
		public static class Expressions
		{
	        /// <summary>
	        /// MethodInfo handles for the SessionState instance methods that compiled code calls.
	        /// Each is filled once in the static constructor and then shared by every compile.
	        /// </summary>
	        private static readonly MethodInfo _getCreateContainerMethodInfo;
            private static readonly MethodInfo _getRetractSingleFileNotificationMethodInfo;
		    private static readonly MethodInfo _getAddSingleFireNotificationMethodInfo;
	        private static readonly MethodInfo _getAddMultiFireNotificationMethodInfo;
            private static readonly MethodInfo _getActivateRuleSetInstanceMethodInfo;
            private static readonly MethodInfo _getActivateRuleSetMethodInfo;
            private static readonly MethodInfo _getActivateCategoryMethodInfo;
            private static readonly MethodInfo _getAddToAgendaMethodInfo;

            static Expressions()
            {
                // A placeholder instance built with the private constructor lets the delegate
                // constructions below bind to instance methods. Each delegate's Method gives the
                // MethodInfo, and the delegate type's signature selects the exact overload, for
                // example AddToAgenda(IExecutableElement) rather than AddToAgenda(StateContainer,
                // bool).
                var instanceState = new SessionState();

                // The generic argument list must match CreateContainer's parameters in order.
                // Changing that method's signature without changing this delegate type stops the
                // code from compiling.
                _getCreateContainerMethodInfo = new Func<IContainerInfo, DependencyScope, long, EntityOrigin, object, Func<object>, bool, bool, Guid, StateContainer>(instanceState.CreateContainer).Method;
                _getRetractSingleFileNotificationMethodInfo = new Action<IStateElement, RuleEngine, long>(instanceState.RetractSingleFireNotification).Method;
                _getAddSingleFireNotificationMethodInfo = new Action<IStateElement, string, NotificationType, string, IStateElement, IDictionary<string, object>, bool, DependencyScope, long>(instanceState.AddSingleFireNotification).Method;
                _getAddMultiFireNotificationMethodInfo = new Action<IStateElement, string, NotificationType, string, IStateElement, IDictionary<string, object>, DependencyScope, long>(instanceState.AddMultiFireNotification).Method;
                _getActivateRuleSetInstanceMethodInfo = new Action<IStateElement, bool, DependencyScope, long>(instanceState.ActivateRuleSetInstance).Method;
                _getActivateRuleSetMethodInfo = new Action<IRuleSetInfo, bool, DependencyScope, long>(instanceState.ActivateRuleSet).Method;
                _getActivateCategoryMethodInfo = new Action<string, bool, DependencyScope, long>(instanceState.ActivateCategory).Method;
                _getAddToAgendaMethodInfo = new Action<IExecutableElement>(instanceState.AddToAgenda).Method;
            }

            /// <summary>
            /// Return an expression for CreateContainer
            /// </summary>
            /// <param name="compileContext">Compile context</param>
            /// <param name="info">Container info</param>
            /// <param name="origin">Origin for container</param>
            /// <param name="boundValue">Bound value (or null)</param>
            /// <param name="getBoundValue">Function to get bound value (or null)</param>
            /// <param name="forceUnbound">Whether to force an unbound container, regardless of whether a binding value was specified.</param>
            /// <param name="applyDefaults">Whether to call apply defaults on a new container; if false, the container will not call apply defaults</param>
            /// <param name="createdByScopeId">ID of scope that owns container</param>
            /// <returns></returns>
            public static Expression CreateContainer(FunctionCompileContext compileContext, IContainerInfo info, EntityOrigin origin, Expression boundValue, Expression getBoundValue, Expression forceUnbound, Expression applyDefaults, Expression createdByScopeId)
            {
                // Arguments follow CreateContainer's parameter order. The info is registered as a
                // compile-context constant and origin is baked in with Expression.Constant, while
                // the scope and frame id come from the context. Only the bound-value, flag and
                // scope-id expressions are evaluated when the rule runs.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getCreateContainerMethodInfo,
                    compileContext.RegisterConstant(info), compileContext.ScopeExpr, compileContext.FrameIdExpr, Expression.Constant(origin), boundValue, getBoundValue, forceUnbound, applyDefaults, createdByScopeId);
            }

		    /// <summary>
		    /// Return an expression for RetractSingleFileNotification
		    /// </summary>
            /// <param name="compileContext">Compile context</param>
		    /// <param name="action">Action that created notification</param>
		    /// <returns></returns>
            public static Expression RetractSingleFireNotification(FunctionCompileContext compileContext, Expression action)
		    {
                // The engine expression is passed instead of the scope because the instance method
                // takes a RuleEngine directly.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getRetractSingleFileNotificationMethodInfo, action, compileContext.EngineExpr, compileContext.FrameIdExpr);
		    }

		    /// <summary>
		    /// Return an expression for AddSingleFireNotification
		    /// </summary>
            /// <param name="compileContext">Compile context</param>
		    /// <param name="action">Action that created notification</param>
		    /// <param name="name">Notification name (or null)</param>
		    /// <param name="type">Notification type</param>
		    /// <param name="message">Notification message literal</param>
		    /// <param name="associatedField">Associated field (or null)</param>
		    /// <param name="valuePairs">Value pairs (or null)</param>
		    /// <param name="isAutoRetractable">Whether notification is automatically retractable</param>
		    /// <returns></returns>
            public static Expression AddSingleFireNotification(FunctionCompileContext compileContext, Expression action, Expression name, Expression type, Expression message, Expression associatedField, Expression valuePairs, bool isAutoRetractable)
		    {
                // isAutoRetractable is fixed at compile time as a constant, unlike the other
                // arguments, which are expressions evaluated when the rule runs.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getAddSingleFireNotificationMethodInfo, 
                    action, name, type, message, associatedField, valuePairs, Expression.Constant(isAutoRetractable), compileContext.ScopeExpr, compileContext.FrameIdExpr);
		    }

		    /// <summary>
		    /// Return an expression for AddMultiFireNotification
		    /// </summary>
            /// <param name="compileContext">Compile context</param>
		    /// <param name="action">Action that created notification</param>
		    /// <param name="name">Notification name (or null)</param>
		    /// <param name="type">Notification type</param>
		    /// <param name="message">Notification message literal</param>
		    /// <param name="associatedField">Associated field (or null)</param>
		    /// <param name="valuePairs">Value pairs (or null)</param>
		    /// <returns></returns>
            public static Expression AddMultiFireNotification(FunctionCompileContext compileContext, Expression action, Expression name, Expression type, Expression message, Expression associatedField, Expression valuePairs)
		    {
                // There is no auto-retract argument here: the multi-fire instance method never
                // registers the action with the scope as retractable.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getAddMultiFireNotificationMethodInfo, action, name, type, message, associatedField, valuePairs, compileContext.ScopeExpr, compileContext.FrameIdExpr);
		    }

            /// <summary>
            /// Return an expression for ActivateRuleSetInstance
            /// </summary>
            /// <param name="compileContext">Compile context</param>
            /// <param name="ruleSet">RuleSet element</param>
            /// <param name="active">Expression for boolean determining instance is active or not</param>
            /// <returns>Expression</returns>
            public static Expression ActivateRuleSetInstance(FunctionCompileContext compileContext, Expression ruleSet, Expression active)
            {
                // At run time the ruleSet expression yields an IStateElement, and
                // ActivateRuleSetInstance takes its container and element info from it.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getActivateRuleSetInstanceMethodInfo, ruleSet, active, compileContext.ScopeExpr, compileContext.FrameIdExpr);
            }

            /// <summary>
            /// Return an expression for ActivateRuleSet
            /// </summary>
            /// <param name="compileContext">Compile context</param>
            /// <param name="ruleSet">RuleSet</param>
            /// <param name="active">Expression for boolean determining ruleset is active or not</param>
            /// <returns>Expression</returns>
            public static Expression ActivateRuleSet(FunctionCompileContext compileContext, IRuleSetInfo ruleSet, Expression active)
            {
                // The ruleset info is a compile-time object registered as a constant. This differs
                // from ActivateRuleSetInstance, whose target is a run-time element.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getActivateRuleSetMethodInfo, compileContext.RegisterConstant(ruleSet), active, compileContext.ScopeExpr, compileContext.FrameIdExpr);
            }

            /// <summary>
            /// Return an expression for ActivateCategory
            /// </summary>
            /// <param name="compileContext">Compile context</param>
            /// <param name="categoryName">Category name</param>
            /// <param name="isActive">Expression for boolean determining category is active or not</param>
            /// <returns>Expression</returns>
            public static Expression ActivateCategory(FunctionCompileContext compileContext, Expression categoryName, Expression isActive)
            {
                // The category name is an expression, so the name lookup, and the exception for an
                // unknown category, happen at run time inside ActivateCategory.
                return ExpressionFactory.Call(compileContext.SessionStateExpr, _getActivateCategoryMethodInfo, categoryName, isActive, compileContext.ScopeExpr, compileContext.FrameIdExpr);
            }

            /// <summary>
            /// Return an expression for AddToAgenda
            /// </summary>
            /// <param name="compileContext">Compile context</param>
            /// <param name="element">Element to add</param>
            public static Expression AddToAgenda(FunctionCompileContext compileContext, Expression element)
		    {
		        // The element expression is converted so that its static type matches the
		        // IExecutableElement parameter of the bound overload.
		        return ExpressionFactory.Call(compileContext.SessionStateExpr, _getAddToAgendaMethodInfo, Expression.Convert(element, typeof(IExecutableElement)));
		    }
        }

		#endregion

		/// <summary>
		/// Ring count passed to every Agenda this class creates, both in the constructor and in
		/// Reset.
		/// </summary>
		private const int NUMBER_OF_AGENDA_RINGS = 6;

		/// <summary>
		/// Passed unchanged into the statistics object built by ResetInfoLogStatistics.
		/// </summary>
		private readonly Func<string> _requestId;
		private readonly Guid _sessionId;
		/// <summary>
		/// Containers waiting for PrepareForNextExecute. EndExecution fills it with every
		/// container, and PrepareForNextExecute, ResetWorkingMemory, Reset and Dispose clear it; a
		/// container removed from the session is also dropped from it.
		/// </summary>
		private readonly List<StateContainer> _toPrepare;
        /// <summary>
        /// Primary index keyed by ContainerId; a container counts as attached to the session
        /// exactly when it is here. The by-type index is kept in step by RegisterContainer and
        /// RemoveContainerFromSession.
        /// </summary>
        private readonly Dictionary<Guid, StateContainer> _containers;
		/// <summary>
		/// Only non-blank instance ids are stored. SetInstanceIdForContainer maintains this index,
		/// and it throws rather than map one id to two containers.
		/// </summary>
		private readonly Dictionary<string, StateContainer> _containersByInstanceId;
		/// <summary>
		/// Keyed by ContainerInfo.Name. Each group supports lookup by bound value and by load
		/// sequence, and a group is dropped once its last container is removed.
		/// </summary>
		private readonly Dictionary<string, ContainerGroup> _containersByType;
		private readonly ContextPropertyManager _contextProps;
        /// <summary>
        /// Per owner element, the set of retractable actions still pending.
        /// GetPendingRetractableActions creates an empty set on first access.
        /// </summary>
        private readonly ConcurrentDictionary<IStateElement, ISet<IStateElement>> _pendingRetractableActions;
		private Agenda.Agenda _agenda;		
		private NotificationState _notifications;
        private ValidationState _validations;
		private ActivationState _activations;
		private Func<IContainerFactory> _getContainerFactory;
		private Func<IRuleApplicationInfo> _getRuleAppInfo;
		private RuleSessionStatistics _infoLogStats;
		private RuleExecutionLog _lastRuleExecutionLog;
		/// <summary>
		/// These counters are advanced only with Interlocked.Increment, so the first value handed
		/// out is 1.
		/// </summary>
		private int _nextResetCheckpoint;
		private int _currentLoadSequence;
		private int _currentCollectionMemberContextId;
		/// <summary>
		/// True from construction and after EndExecution; false between BeginExecution and
		/// EndExecution.
		/// </summary>
		private bool _idle;
	    /// <summary>
	    /// Set once, by the static constructor, to the UTC time at which this type was initialized.
	    /// </summary>
	    internal static DateTime IxbeLixStartTime;

        /// <summary>
        /// Disposes the previous log before replacing it, so passing null simply disposes the
        /// current log.
        /// </summary>
        private void ReplaceLastRuleExecutionLog(RuleExecutionLog log)
	    {
            if (_lastRuleExecutionLog != null)
                _lastRuleExecutionLog.Dispose();

            _lastRuleExecutionLog = log;
	    }

        /// <summary>
        /// Returns null when boundValue is null, when the container is not an entity container,
        /// when no group exists for the type name, or when the group holds no container for that
        /// value.
        /// </summary>
        private StateContainer GetExistingBoundStateContainer(IContainerInfo info, object boundValue)
	    {
            StateContainer container = null;

            ContainerGroup group;

            // Only entity containers are looked up by bound value. Any other value class always
            // returns null here, so the caller creates a new container.
            if (boundValue != null && info.ValueClass == ValueClass.EntityContainer)
            {
                if (_containersByType.TryGetValue(info.Name, out group))
                {
                    container = group.GetByBoundValue(boundValue);
                }
            }

	        return container;
	    }

        /// <summary>
        /// Dictionary.Add throws on a duplicate ContainerId. The container takes the next load
        /// sequence, for example 5 when the counter stood at 4, and joins its type group, which is
        /// created on first use. The instance id index is filled separately, through
        /// SetInstanceIdForContainer.
        /// </summary>
        private void RegisterContainer(StateContainer container)
	    {
            _containers.Add(container.ContainerId, container);
            container.LoadSequence = Interlocked.Increment(ref _currentLoadSequence);

            ContainerGroup group;

            if (!_containersByType.TryGetValue(container.ContainerInfo.Name, out group))
            {
                group = new ContainerGroup();
                _containersByType.Add(container.ContainerInfo.Name, group);
            }

	        group.Add(container);
	    }

        static SessionState()
        {
            IxbeLixStartTime = DateTime.UtcNow;
        }

		/// <summary>
		/// Leaves every field at its default, so any method that touches state would fail on this
		/// instance. It serves only the Expressions static constructor.
		/// </summary>
		private SessionState()
		{
		}
		
		/// <summary>
		/// Starts with empty indexes, a fresh agenda, empty notification, validation and activation
		/// state, and the idle flag set.
		/// </summary>
		public SessionState(Guid sessionId, Func<IContainerFactory> getContainerFactory, Func<IRuleApplicationInfo> getRuleAppInfo, RuleSessionStatistics sessionStats, RuleSessionStatistics infoLogStats, Func<string> requestId)
		{
            _requestId = requestId;
			_sessionId = sessionId;
			_getContainerFactory = getContainerFactory;
			_getRuleAppInfo = getRuleAppInfo;
			Statistics = sessionStats;
	        _infoLogStats = infoLogStats;
			_toPrepare = new List<StateContainer>();
			_contextProps = new ContextPropertyManager();
            _containers = new Dictionary<Guid, StateContainer>();
			_containersByInstanceId = new Dictionary<string, StateContainer>();
			_containersByType = new Dictionary<string, ContainerGroup>();
			_notifications = new NotificationState();
			_validations = new ValidationState();
			_activations = new ActivationState(this);
			_agenda = new Agenda.Agenda(NUMBER_OF_AGENDA_RINGS);
            _pendingRetractableActions = new ConcurrentDictionary<IStateElement, ISet<IStateElement>>();
			_currentLoadSequence = 0;
			_idle = true;
		}

		/// <summary>
		/// The lazy scope is evaluated only when there are containers to remove. Afterwards the
		/// agenda, notification, validation and activation state are null, so this instance cannot
		/// run again.
		/// </summary>
		public void Dispose(Lazy<DependencyScope> scope, long frameId)
		{
			// Dispose all containers
			if (_containers.Count > 0)
			{
			    // Loops over an array copy so the loop stays valid even if RemoveFromSessionState
			    // changes _containers.
			    var containers = _containers.Values.ToArray();

				foreach (StateContainer container in containers)
				{
				    container.RemoveFromSessionState(scope.Value, frameId, true);
                    // Unlike Reset, Dispose hands each container back to the container factory.
                    _getContainerFactory().ContainerDone(container);
				}
			}

            // Clear
			_containers.Clear();
            _containersByInstanceId.Clear();
            _containersByType.Clear();
		    _toPrepare.Clear();
            _contextProps.Clear();
            _pendingRetractableActions.Clear();
            _toPrepare.Clear();

            // Dispose
            _agenda = null;
            _notifications = null;
            _validations = null;
            _activations = null;

            ReplaceLastRuleExecutionLog(null);

            // Release repository resources
            _getContainerFactory = null;
            _getRuleAppInfo = null;
		}

		public bool IsIdle
		{
			get { return _idle; }
		}

		/// <summary>
		/// Returns 1, 2, 3 and so on, and is safe to call concurrently.
		/// </summary>
		public int NextResetCheckpoint()
		{
			return Interlocked.Increment(ref _nextResetCheckpoint);
		}

	    public void ResetInfoLogStatistics()
	    {
	        // Replaces the statistics with a fresh object that keeps the old session settings and
	        // receives the rule application info lazily.
	        _infoLogStats = new RuleSessionStatistics(_sessionId, new Lazy<IRuleApplicationInfo>(_getRuleAppInfo), _infoLogStats.SessionSettings, _requestId);
	    }

		public RuleSessionStatistics Statistics { get; }

		public RuleSessionStatistics InfoLogStatistics {
		    get { return _infoLogStats; }
		}

	    public ContextPropertyManager ContextProperties
		{
			get { return _contextProps; }
		}

		public void BeginExecution(Guid requestId)
		{
			// Two overlapping runs are refused because the idle flag is cleared here and set again
			// only by EndExecution.
			if (!_idle)
				throw EngineExceptionFactory.SessionStateAlreadyRunning();

		    _idle = false;
		    // The previous run's log is disposed when this new one replaces it.
		    ReplaceLastRuleExecutionLog(new RuleExecutionLog(requestId, _sessionId));
		}

		public void EndExecution(Guid executionId, IExecutionTraceConsumer traceConsumer, ExecutionLogConsumer logConsumer)
		{
		    // Requires a log created by BeginExecution; after Reset or Dispose the log is null. A
		    // trace consumer that is not an ExecutionTraceConsumer becomes null.
		    _lastRuleExecutionLog.TraceConsumer = traceConsumer as ExecutionTraceConsumer;
		    _lastRuleExecutionLog.Initialize(logConsumer);
            // Every attached container is queued for PrepareForNextExecute at the end of a run.
            _toPrepare.AddRange(_containers.Values);
			_idle = true;
		}

        public IEnumerable<Notification> GetNotifications(bool activeOnly = true)
        {
            // Filtering is lazy. With activeOnly false every notification is returned, including
            // inactive ones.
            return _notifications
                .GetNotifications()
                .Where(note =>
                    {
                        return !activeOnly || note.IsActive;
                    });
        }

        public IEnumerable<ValidationReason> GetValidationReasons(IStateElement target)
        {
            return _validations.GetValidationReasons(target);
        }

        public IEnumerable<Validation> GetValidations(bool activeOnly = true)
        {
            // Reasons are grouped by target field, and each group becomes one Validation that
            // carries the field's invalid message. For example, active reasons A1, A2 on field A
            // and B1 on field B yield two Validations, ordered by their Timestamp.
            var groups = _validations.GetAllReasons()
                .Where(r =>
                    {
                        return !activeOnly || r.IsActive;
                    })
                .GroupBy(r => r.TargetField);

            var list = new List<Validation>();

            foreach (var grouping in groups)
            {
                list.Add(new Validation(grouping.Key, _validations.GetInvalidMessage(grouping.Key), grouping.ToArray()));
            }

            return list.OrderBy(v => v.Timestamp);
        }

        public ISet<IStateElement> GetPendingRetractableActions(IStateElement owner)
        {
            // GetOrAdd stores the new empty set, so anything the caller adds to the returned set
            // persists.
            return _pendingRetractableActions.GetOrAdd(owner, _ => new HashSet<IStateElement>());
        }

        public void SetPendingRetractableActions(IStateElement owner, ISet<IStateElement> actions)
        {
            _pendingRetractableActions[owner] = actions;
        }

        /// <summary>
        /// Only marks reasons and notifications; they are deleted later by
        /// RemoveMarkedNotifications and RemoveMarkedValidationReasons.
        /// </summary>
        public void MarkRetractableActionForRemoval(IStateElement firedBy)
        {
            _notifications.MarkSingleFireNotificationForRemoval(firedBy);
            _validations.MarkReasonForRemoval(firedBy);
        }

        public void AddSingleFireNotification(IStateElement action, string name, NotificationType type, string message, IStateElement associatedField, IDictionary<string, object> valuePairs, bool isAutoRetractable, DependencyScope scope, long frameId)
		{
		    // The notification is recorded first, and only auto-retractable ones also register the
		    // action with the scope.
		    _notifications.AddSingleFireNotification(action, name, type, message, associatedField, valuePairs, isAutoRetractable, scope.Engine, frameId);

            if (isAutoRetractable)
            {
                scope.AddRetractableLogicElement(action);
            }
		}

        public void RetractSingleFireNotification(IStateElement action, RuleEngine engine, long frameId)
		{
            _notifications.RetractSingleFireNotification(action, engine, frameId);
		}

        public void AddMultiFireNotification(IStateElement action, string name, NotificationType type, string message, IStateElement associatedField, IDictionary<string, object> valuePairs, DependencyScope scope, long frameId)
		{
            _notifications.AddMultiFireNotification(action, name, type, message, associatedField, valuePairs, scope.Engine, frameId);
		}

        /// <summary>
        /// Here the scope registration happens before the reason is added, and the result is
        /// whatever AddInvalidReason reports.
        /// </summary>
        public bool InvalidateField(IStateElement firedBy, IStateElement targetField, string message, bool isAutoRetractable, DependencyScope scope, long frameId)
        {
            if (isAutoRetractable)
            {
                scope.AddRetractableLogicElement(firedBy);
            }

            return _validations.AddInvalidReason(firedBy, targetField, message, isAutoRetractable, scope.Engine, frameId);
        }

        public bool RetractFieldInvalidation(IStateElement firedBy, IStateElement targetField, DependencyScope scope, long frameId)
        {
            return _validations.RetractInvalidReason(firedBy, targetField, scope.Engine, frameId);
        }

        public bool IsRuleSetActive(StateContainer container, IRuleSetInfo info)
        {
            return _activations.IsRuleSetActive(container, info);
        }

        public void ResetActivations()
        {
            _activations.Clear();
        }

        public void ActivateCategory(string category, bool active, DependencyScope scope, long frameId)
        {
            // The first category whose name matches without regard to case is taken; an unknown
            // name throws.
            var categoryInfo = scope.Engine.RuleApplicationInfo.Categories.FirstOrDefault(item => string.Equals(item.CategoryName, category, StringComparison.OrdinalIgnoreCase));
            if (categoryInfo == null)
                throw IntegrationExceptionFactory.SDKUnableToFindCategory(category);

            _activations.SetCategoryActivation(categoryInfo, active, scope.Engine, frameId);
        }

		public void ActivateRuleSet(IRuleSetInfo ruleset, bool active, DependencyScope scope, long frameId)
		{
            _activations.SetRuleSetActivation(ruleset, active, scope.Engine, frameId);
		}

		public void ActivateRuleSetInstance(IStateElement ruleset, bool active, DependencyScope scope, long frameId)
		{
			var container = ruleset.Container;
			var info = ruleset.ElementInfo;

            // The element info is cast to IRuleSetInfo, so an element that is not a ruleset raises
            // InvalidCastException.
            _activations.SetRuleSetInstanceActivation((IRuleSetInfo)info, container, active, scope.Engine, frameId);
		}

		public void RemoveContainerFromSession(Guid containerId, IBoundValue boundValue)
		{
			StateContainer container;

			// An unknown id is silently ignored.
			if (!_containers.TryGetValue(containerId, out container))
				return;

		    _containers.Remove(containerId);

		    if (!string.IsNullOrWhiteSpace(container.InstanceId))
		        _containersByInstanceId.Remove(container.InstanceId);

            ContainerGroup group;
            if (_containersByType.TryGetValue(container.ContainerInfo.Name, out group))
            {
                // The bound value is handed to the group so it can drop its bound-value entry as
                // well.
                group.Remove(container, boundValue);
                if (group.Count == 0)
                    _containersByType.Remove(container.ContainerInfo.Name);
            }

		    _toPrepare.Remove(container);
            // The container leaves all three indexes and the prepare list before it is returned to
            // the factory.
            _getContainerFactory().ContainerDone(container);
		}

        public StateCollection CreateCollection(CollectionElement collectionElement, IBoundStateProvider parentBoundProvider, object boundValue, int? initialCollectionCapacity, DependencyScope scope, long frameId)
		{
			var info = (IFieldInfo)collectionElement.ElementInfo;
			var collectionInfo = (ICollectionInfo)info.DataType;
			bool boundStorage = false;
			bool defaultValue = false;
			Type boundValueType = null;

			// A supplied bound value skips this block and always yields a bound collection.
			if (boundValue == null)
			{
				if (collectionElement.BoundBehavior == BoundStateValueBehavior.BoundWithParentStorage)
				{
				    // Initial capacity does not have a collection, an empty one is provided
				    if (!initialCollectionCapacity.HasValue)
				    {
				        // With an initial capacity the parent's stored collection is not read, so
				        // a fresh default is requested below.
				        boundValue = parentBoundProvider.GetCollectionValue(info, out boundValueType);
				    }
					if (boundValue == null)
					{
						// No collection exists in the parent, so the one built here is written
						// back to the parent afterwards.
						boundStorage = true;
						if (parentBoundProvider.TryGetDefaultValueForField(info, out boundValue, out boundValueType, initialCollectionCapacity) && boundValue == null)
							defaultValue = true;
					}
				}
				else
				{
					// For other behaviors the engine's bound state settings supply the value; if
					// they give null, an unbound StateCollection results.
					boundValue = scope.Engine.BoundStateSettings.GetDefaultBoundState(collectionInfo);
				}
			}

			if (defaultValue || boundValue != null)
			{
				boundValueType = boundValueType ?? boundValue.GetType();
				var provider = scope.Engine.BoundStateSettings.GetProviderForBoundValue(boundValue, boundValueType, collectionInfo, scope.Engine.Arguments.DelegateCache);
				// The provider decides between the primitive and the object bound collection
				// types.
				StateCollection stateCollection = provider.IsPrimitiveCollection
					? new PrimitiveBoundStateCollection(collectionElement, collectionInfo, provider, scope, frameId)
					: new BoundStateCollection(collectionElement, collectionInfo, provider, scope, frameId);
				if (boundStorage)
					parentBoundProvider.SetCollectionValue(info, stateCollection.BoundValue.Value);
				return stateCollection;
			}

			// Reached only when no bound value came from the caller, the parent or the settings.
			return new StateCollection(collectionElement, collectionInfo, scope, frameId);
		}

        public StateContainer CreateContainer(IContainerInfo info, DependencyScope scope, long frameId, EntityOrigin origin, object boundValue, Func<object> getBoundValue, bool forceUnbound, bool applyDefaults, Guid createdByScopeId)
		{
			StateContainer container = null;
            IBoundStateProvider provider = null;

            // forceUnbound skips every lookup, so a new container with a null provider is always
            // created.
            if (!forceUnbound)
            {
                if (boundValue == null)
                {
                    // If a bound value isn't provided, and no bound state settings
                    // are present, we've been asked to create a new container.
                    boundValue = getBoundValue == null ?
                        scope.Engine.BoundStateSettings.GetDefaultBoundState(info) :
                        getBoundValue();
                }

                if (boundValue != null)
                {
                    // A matching existing entity container is returned as is, without applying
                    // defaults, agenda queuing or scope registration.
                    container = GetExistingBoundStateContainer(info, boundValue);

                    if (container == null)
                        provider = scope.Engine.BoundStateSettings.GetProviderForBoundValue(boundValue, boundValue.GetType(), info, scope.Engine.Arguments.DelegateCache);
                }
            }

			// If we didn't find an bound container, create a new one
			if (container == null)
			{
                // Order matters: Initialize, then RegisterContainer to assign the load sequence,
                // then defaults, then agenda queuing, then recording the container on the scope.
                container = _getContainerFactory().GetContainer(info);
                container.Initialize(this, provider, scope.Engine.BoundStateSettings, origin, createdByScopeId);
                RegisterContainer(container);
                
                if (applyDefaults) { ApplyDefaults(container, scope.Engine, frameId); }
				AddToAgenda(container, true);

                scope.AddCreatedContainer(container);
			}

			return container;
		}

		public void SetInstanceIdForContainer(StateContainer container, string oldValue, string newValue)
		{
			// The old id is always released first, even if the new id is later refused.
			if (!string.IsNullOrWhiteSpace(oldValue))
			    _containersByInstanceId.Remove(oldValue);

			// A blank new value only clears the mapping.
			if (string.IsNullOrWhiteSpace(newValue))
		        return;

		    StateContainer newContainer;

		    // For example, if container A moves from "x" to "y" while B already holds "y", then
		    // "x" is released, restored for A, and the call throws.
		    if (_containersByInstanceId.TryGetValue(newValue, out newContainer))
			{
			    if (!string.IsNullOrWhiteSpace(oldValue))
                {
                    // Retain old mapping before exception is thrown because container will
                    // be thrown on container dispose which will attempt to clear old value
                    _containersByInstanceId.Add(oldValue, container);
                }
				throw IntegrationExceptionFactory.StateUnableToAssignDuplicateInstanceId(newValue, container.GetElementId(), newContainer.GetElementId());
			}

			_containersByInstanceId.Add(newValue, container);
		}

		public void ApplyDefaults(StateContainer container, RuleEngine engine, long frameId)
		{
			// Containers with no defaults ruleset are left untouched.
			if (container.ContainerInfo.ApplyDefaultsRuleSetInfo == null)
				return;

			var instance = (IExecutableElement)container.GetElement(container.ContainerInfo.ApplyDefaultsRuleSetInfo);

            // The defaults ruleset runs in a scope that records no log, trace or dependencies,
            // with a fresh value stack and scope id 0.
            using (var noDepScope = IxbeLix.Runtime.Engine.Dependencies.NoDepsDependencyScope.CreateNoLogNoTraceNoDepsScope(engine, 0, new NullExecutionLogConsumer(engine.LogConsumer), new NullExecutionTraceConsumer()))
            {
                engine.ExecuteElement(instance, noDepScope, new ValueStack(), frameId);
            }
		}

        public void UpdateBoundValueForContainer(object oldBoundValue, StateContainer container)
        {
            // Only entity containers are indexed by bound value. The indexer throws
            // KeyNotFoundException if the type has no group.
            if (container.ContainerInfo.ValueClass == ValueClass.EntityContainer)
            {
                _containersByType[container.ContainerInfo.Name].UpdateBoundValue(oldBoundValue, container);
            }
        }

        public IEnumerable<StateContainer> GetContainers()
		{
		    // Returns the live dictionary view, not a copy.
		    return _containers.Values;
		}

        public StateContainer GetContainer(string name, int loadSequence)
        {
            ContainerGroup group;
            // Returns null only for an unknown type name; a missing load sequence is handled by
            // the group's indexer.
            if (!_containersByType.TryGetValue(name, out group))
                return null;

            return group[loadSequence];
        }
        
        public StateContainer GetContainer(string instanceId)
		{
			StateContainer container;
			// Returns null for an unknown id; a null id makes the dictionary throw
			// ArgumentNullException.
			_containersByInstanceId.TryGetValue(instanceId, out container);
			
			return container;
		}

        public StateContainer GetContainer(Guid containerId)
		{
		    StateContainer container;
            _containers.TryGetValue(containerId, out container);
		    return container;
		}

		public bool IsContainerAttachedToSession(Guid containerId)
		{
            return _containers.ContainsKey(containerId);
		}

		public void ResetWorkingMemory(DependencyScope scope)
		{
			// One checkpoint number is shared by every container in this reset, and -1 is passed
			// as the frame id.
			var checkpoint = NextResetCheckpoint();

            foreach (var container in _containers.Values)
				container.ResetWorkingMemory(false, checkpoint, scope, -1);

			// Containers whose working memory was reset are no longer waiting for preparation.
			_toPrepare.Clear();
		}

		public void PrepareForNextExecute()
		{
			// Clean up containers that are still in the list to be prepared
            foreach (var container in _toPrepare)
			{
				container.PrepareForNextExecute();
			}

			_toPrepare.Clear();

            _notifications.PrepareForNextExecute();
            _validations.PrepareForNextExecute();
		}

        public void RemoveMarkedValidationReasons(DependencyScope scope, long frameId, IValueStack stack)
        {
            _validations.RemoveMarkedValidationReasons(scope, frameId, stack);
        }

        public void RemoveMarkedNotifications(DependencyScope scope, long frameId)
        {
            _notifications.RemoveMarkedNotifications(scope.Engine, frameId);
        }

		public void Reset(DependencyScope scope, long frameId)
		{
            // Unlike Dispose, containers are removed with the flag set to false and are not
            // returned to the factory, and state objects are recreated so the session can run
            // again. The load-sequence and checkpoint counters keep counting.
            var containers = _containers.Values.ToArray();

			foreach (var container in containers)
			{
				container.RemoveFromSessionState(scope, frameId, false);
			}

			_containers.Clear();
            _containersByInstanceId.Clear();
            _containersByType.Clear();
            _toPrepare.Clear();
            _pendingRetractableActions.Clear();

		    _contextProps.Clear();
			_notifications = new NotificationState();
            _validations = new ValidationState();
            _activations = new ActivationState(this);
			_agenda = new Agenda.Agenda(NUMBER_OF_AGENDA_RINGS);

            ReplaceLastRuleExecutionLog(null);
		}

		public void OnRingCompleted(StateContainer container, int ringNumber)
		{
			// If this container isn't processing any rings at the time this
			// ring is wrapping up, it has been attached to the session but has not 
			// yet had the ruleset in it's entry point processed.  Do nothing.
			if (container.CurrentRing == null)
				return;

			int nextRing;
			// When the info has a ring after ringNumber, the container moves to it; otherwise it
			// is given 7. In both cases the agenda re-positions it.
			if (container.ContainerInfo.GetNextRingNumber(ringNumber, out nextRing))
			{
				container.NextRingToProcess = nextRing;
				_agenda.UpdateContainerRing(container);
			}
			else
			{
				container.NextRingToProcess = 7;
			    _agenda.UpdateContainerRing(container);
			}
		}

		public IAgendaItem GetNextAgendaItem(AgendaClearMode clearMode, int maxRingNumber)
		{
			return _agenda.GetNextItem(clearMode, maxRingNumber);
		}

        public void AddToAgenda(StateContainer container, bool isNewContainer)
		{
            // A new container starts at the first ring after 0; if there is none it gets 7 and is
            // not added to the agenda.
            if (isNewContainer)
            {
                int firstRing;
                if(container.ContainerInfo.GetNextRingNumber(0, out firstRing))
                {
                    container.NextRingToProcess = firstRing;
                    _agenda.AddContainer(container);
                }
                else
                    container.NextRingToProcess = 7;
            }
            else
            {
                // An existing container does not re-enter as a whole: each element listed by
                // GetItemsToAgenda(2) is resolved in the container and queued individually.
                foreach (var element in container.ContainerInfo.GetItemsToAgenda(2).Select(info => (IExecutableElement)container.GetElement(info)))
                {
                    _agenda.AddElement(element);
                }
            }
		}
        
        public void AddToAgenda(IExecutableElement element)
        {
            _agenda.AddElement(element);
        }

		public void RemoveFromAgenda(IExecutableElement element)
		{
			// Ignored while idle, that is, outside a BeginExecution/EndExecution run.
			if (!IsIdle)
			{
				_agenda.RemoveElement(element);
			}
		}

		public void BringAgendaToIdle()
		{
			_agenda.BringToIdle();
		}

        public int CurrentLoadSequence
		{
            get { return _currentLoadSequence; }
            // The setter lets callers move the counter; the next RegisterContainer continues from
            // the value set here.
            set { _currentLoadSequence = value; }
		}

		public ActivationState ActivationState
		{
			get { return _activations; }
		}

		public RuleExecutionLog LastRuleExecutionLog
		{
			get { return _lastRuleExecutionLog; }
		}

		public int GetNextCollectionMemberContextId()
		{
			// Returns 1, 2, 3 and so on, and is safe to call concurrently.
			return Interlocked.Increment(ref _currentCollectionMemberContextId);
		}

		public IEnumerable<IAgendaItem> GetAgendaItems()
		{
		    return _agenda.Debug_GetAgendaItems();
		}

		public IEnumerable<DependencyRecord> GetValueDependencies()
		{
		    // Lazily flattens the value dependencies of every value element of every attached
		    // container.
		    return _containers.Values
		        .SelectMany(container => container.ContainerInfo.Values,
		            (container, value) => container.GetElement(value))
		        .SelectMany(element => element.GetValueDependencies());
		}
	}
}
