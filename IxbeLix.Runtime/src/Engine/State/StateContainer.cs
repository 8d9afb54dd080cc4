/*
 * Keeps the runtime state of one container instance in a rule session: a lazily filled array of
 * child state elements indexed by each value's element ordinal, a root element, a bound-object
 * provider and the parent contexts that point at this container. The session creates it, calls
 * Initialize to bind it and reset its bookkeeping, and later calls RemoveFromSessionState, which
 * takes down elements and nested context containers before Uninitialize detaches it. Parent
 * contexts added and removed by fields or collection members drive the implicit parent field, the
 * context containers, the orphan check and the element IDs. XML and JSON go either through the
 * engine's own state serializers or, for authored bound types, through a standard serializer whose
 * result replaces the bound object. The nested Expressions class holds MethodInfo and PropertyInfo
 * handles so compiled rule code can call these members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using IxbeLix.Common;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Agenda;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Runtime.Engine.ImplicitCasting;
using IxbeLix.Runtime.Engine.Instrumentation;
using IxbeLix.Runtime.Engine.Logic;
using IxbeLix.Runtime.Engine.Logic.Actions;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Engine.State.Providers;
using IxbeLix.Runtime.Engine.State.Serialization;
using IxbeLix.Runtime.Engine.State.Serialization.Json;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;
using IxbeLix.Runtime.Exceptions;
using IxbeLix.Runtime.Utils;
using Newtonsoft.Json;

namespace IxbeLix.Runtime.Engine.State
{
	/// <summary>
	/// As an agenda item, a container is scheduled by NextRingToProcess and ordered within a ring
	/// by its load sequence, and the root element is what the agenda runs.
	/// </summary>
	internal class StateContainer : IAgendaItem, IContextRelativeState, IEquatable<StateContainer>
	{
		/// <summary>
		/// ReadXml and WriteXml both use this element name to wrap the base64 payload of the
		/// BinaryFormatter serializer, so the two stay matched.
		/// </summary>
		internal const string BinaryFormattedDataElementName = "BinaryFormatterData";

		/// <summary>
		/// Holds one slot per value ordinal of the container info; a slot stays null until
		/// GetElement or GetElementByOrdinal first asks for it.
		/// </summary>
		private readonly IStateElement[] _childElements;
		/// <summary>
		/// Maps each referencing element, a ContainerElement field or a CollectionMemberElement, to
		/// the context it creates; Initialize and Uninitialize clear it.
		/// </summary>
		private readonly Dictionary<IStateElement, IContainerContext> _parentContexts;
		/// <summary>
		/// Allocated only when the container info reports metric values, so it is null otherwise;
		/// it is indexed by the rule's element ordinal.
		/// </summary>
		private readonly bool?[] _ruleMetricValues;
		private readonly IContainerInfo _info;
		/// <summary>
		/// Created on first use by GetRootElement.
		/// </summary>
		private RootStateElement _rootElement;
		private SessionState _sessionState;
		private IBoundStateProvider _boundProvider;
		private BoundStateSettings _boundSettings;
		/// <summary>
		/// The implicit parent field, resolved in Initialize when the container info declares a
		/// parent container field; null otherwise.
		/// </summary>
		private ContainerElement _parentField;
		/// <summary>
		/// RootSDK makes IsRootedToSdk true, which keeps IsOrphaned from ever reporting this
		/// container as orphaned.
		/// </summary>
		private EntityOrigin _origin;
		private Guid _containerId;
		/// <summary>
		/// Set through TypeLoadSequence, which also rebuilds _elementId; -1 until then.
		/// </summary>
		private int _containerTypeLoadSequence;
		/// <summary>
		/// Serves both as the equality key and as the intra-ring sequence on the agenda.
		/// </summary>
		private int _loadSequence;
		private string _elementId;
		private string _instanceId;
		/// <summary>
		/// Counts live auto-cascading parent links so the parent field is cleared only when the
		/// last one goes.
		/// </summary>
		private int _implicitParentCounter;
		/// <summary>
		/// ResetWorkingMemory runs only for a checkpoint greater than this value.
		/// </summary>
		private int _lastResetCheckpoint;
		/// <summary>
		/// True between ExecuteStart and ExecuteEnd, which makes CanExecute false.
		/// </summary>
		private bool _isExecuting;
		/// <summary>
		/// Passed to the agenda by PrepareForNextExecute; ReinitializeValues sets it and
		/// ExecuteStart clears it.
		/// </summary>
		private bool _stateWasReinitialized;
		private int _nextRingToProcess;
		private AgendaRing _currentRing;
		/// <summary>
		/// _isOrphaned sticks once true; _orphanCheckId marks the orphan walk that last visited
		/// this container so cycles end.
		/// </summary>
		private bool _isOrphaned;
		private Guid _orphanCheckId;
		private Guid _createdByScopeId; // Scope in which this container was created

		/// <summary>
		/// Returns null when the referencing element's field declares no context container;
		/// otherwise it creates one in the session with internal origin and the creator scope of
		/// the referencing element's container, then wires its parent and child fields inside a
		/// scope that logs, traces and records no dependencies, so this plumbing never shows up as
		/// rule activity.
		/// </summary>
		private StateContainer CreateContextContainer(IStateElement context, DependencyScope scope, long frameId)
		{
			var childContainerInfo = (context.ElementInfo as IFieldInfo)?.ContextContainerInfo;
			if (childContainerInfo == null)
				return null;

			var childContainer = _sessionState.CreateContainer(childContainerInfo, scope, frameId, EntityOrigin.Internal, null, null, true, true, context.Container.CreateByScopeId);
			var parentContainer = context.Container;

			using (var tempScope = scope.CreateNoLogNoTraceNoDepsScope(scope.Ring, new NullExecutionLogConsumer(scope.Engine.LogConsumer), new NullExecutionTraceConsumer()))
			{
				// SetValue calls need to be on separate lines here because they are order dependent on implicit parent
				var callStack = new ValueStack();
				// The parent slot gets the container that holds the referencing element; the child
				// slot below gets this container.
				childContainer.GetElement(childContainerInfo.ContextParentContainerFieldInfo).SetValue(parentContainer, tempScope, frameId, callStack);
				childContainer.GetElement(childContainerInfo.ContextChildContainerFieldInfo).SetValue(this, tempScope, frameId, callStack);
			}

			return childContainer;
		}

		/// <summary>
		/// Guards that the value info belongs to this container's info by comparing InfoIds, and
		/// throws a descriptive mismatch otherwise.
		/// </summary>
		private IStateElement CreateElement(IValueInfo valueInfo)
		{
			if (valueInfo.ParentContainer.InfoId != ContainerInfo.InfoId)
				throw CreateIncorrectValueInfoAccessException(valueInfo.InfoId);

			return GetStateElementUnChecked(valueInfo);
		}

		/// <summary>
		/// Picks the most specific error: if the id resolves in the rule application to a value
		/// info it names the container that owns it, if it resolves to another info it describes
		/// that info, and if it does not resolve at all it reports a wrong rule application.
		/// </summary>
		private Exception CreateIncorrectValueInfoAccessException(int infoId)
		{
			var info = ContainerInfo.RuleApplicationInfo.GetInfoById(infoId);
			if (info != null)
			{
				var valueInfo = info as IValueInfo;
				if (valueInfo != null)
				{
					return EngineExceptionFactory.IncorrectElementAccessOnContainerShowCorrectContainer(valueInfo.GetType().Name, valueInfo.FullName, ContainerInfo.Name, valueInfo.ParentContainer.Name);
				}
				return EngineExceptionFactory.IncorrectElementAccessOnContainer(info.GetType().Name, info.ToString(), ContainerInfo.Name);
			}
			return EngineExceptionFactory.IncorrectElementAccessOnContainerWrongRuleApplication(infoId.ToString());
		}

		/// <summary>
		/// Builds the element through the factory chosen for this kind of value info, handing it
		/// the current bound provider and settings; no ownership check is made here.
		/// </summary>
		private IStateElement GetStateElementUnChecked(IValueInfo valueInfo)
		{
			return StateElementFactory.GetElementFactory(valueInfo).Invoke(this, valueInfo, _boundProvider, _boundSettings);
		}


		/// <summary>
		/// Each created child element is uninitialized (not as session end) and initialized again
		/// against the current bound provider, except parent fields, which only re-read their link
		/// via InitializeParentField so the tie to the parent is not torn down. The root element
		/// follows the same steps, and the flag is set so the next PrepareForNextExecute reports
		/// the reinitialization to the agenda.
		/// </summary>
		internal void ReinitializeValues(DependencyScope scope, long frameId)
		{
			foreach (IStateElement childElement in _childElements)
			{
				var container = childElement as ContainerElement;
				if (container != null && container.IsParentField)
				{
					container.InitializeParentField(_boundProvider);
					continue;
				}

				// Slots that were never created are null and are skipped by the null-conditional
				// calls.
				childElement?.Uninitialize(false, scope, frameId);
				childElement?.Initialize(_boundProvider, _boundSettings);
			}

			_rootElement?.Uninitialize(false, scope, frameId);
			_rootElement?.Initialize(_boundProvider, _boundSettings);
			_stateWasReinitialized = true;
		}

		/// <summary>
		/// Returns plain reader settings with no validation unless the schema's validation settings
		/// ask for validation on ReadXml, in which case the reader validates against the schema set
		/// those settings supply.
		/// </summary>
		private XmlReaderSettings GetReadXmlSettings(RuleEngine engine)
		{
			// Create reader with validation turned on
			var schemaInfo = ContainerInfo.SchemaEndPointXmlInfo;
			var xmlValidationSettings = engine.DataProvider.GetXmlSchemaValidationSettings(schemaInfo);

			if (schemaInfo.IsUnboundSchema)
			{
				// Unbound xsds do not come back with a populated ValidateOnReadXml field, so we'll populate it here.
				xmlValidationSettings.ValidateOnReadXml = engine.EnableXsdValidationOnInternalSchema;
			}

			var readerSettings = new XmlReaderSettings();
			if (xmlValidationSettings.ValidateOnReadXml)
			{
				readerSettings.ValidationType = ValidationType.Schema;
				readerSettings.Schemas = xmlValidationSettings.ValidatingXmlSchemaSet.Value;
			}

			return readerSettings;
		}

		/// <summary>
		/// Depth-first walk up through rooted parents, meaning parents whose container has the very
		/// same SchemaEndPointXmlInfo instance. Containers already in previousSearch are skipped, a
		/// container met again within newSearch is recorded in circles, and a container with no
		/// such parent becomes a root. Example: A referenced only by B, and B referenced by nothing
		/// of the same schema, gives root B. If A and B only reference each other, starting at A
		/// visits A and then B, reaches A again and records A in circles, and no root is found.
		/// </summary>
		private void FindRoots(HashSet<StateContainer> newSearch, HashSet<StateContainer> previousSearch, HashSet<StateContainer> knownRoots, HashSet<StateContainer> circles)
		{
			if (previousSearch.Contains(this))
				return;

			if (newSearch.Contains(this))
			{
				circles.Add(this);
				return;
			}

			newSearch.Add(this);
			var foundParent = false;

			// Iterate all ROOTED parent containers (i.e., ignore context containers)
			foreach (var rootedParent in _parentContexts.Select(pair => pair.Key.Container).Where(parent => ReferenceEquals(parent.ContainerInfo.SchemaEndPointXmlInfo, ContainerInfo.SchemaEndPointXmlInfo)))
			{
				rootedParent.FindRoots(newSearch, previousSearch, knownRoots, circles);
				foundParent = true;
			}

			if (!foundParent)
				knownRoots.Add(this);
		}
		#region Static XML Helper Methods
		/// <summary>
		/// Requires the reader to sit on an end element whose name matches, with a null name
		/// accepting any, and then consumes it.
		/// </summary>
		private static void AssertNameCheckReadEndElement(string name, XmlReader reader)
		{
			if (reader.NodeType != XmlNodeType.EndElement)
				throw new RuleException("Expected EndElement named '" + name + "' but got element type '" + reader.NodeType + "' named '" + reader.LocalName + "'");

			if (name != null && name != reader.LocalName)
				throw new RuleException("Expected EndElement named '" + name + "' but got EndElement name '" + reader.LocalName + "'");

			reader.ReadEndElement();
		}

		/// <summary>
		/// Only checks the current node and does not advance the reader; the caller moves past the
		/// start element.
		/// </summary>
		private static void AssertNameCheckReadStartElement(string localName, XmlReader reader)
		{
			if (reader.NodeType != XmlNodeType.Element)
				throw new RuleException("Expected Element named '" + localName + "' but got element type '" + reader.NodeType + "' named '" + reader.LocalName + "'");

			if (localName != reader.LocalName)
				throw new RuleException("Expected Element named '" + localName + "' but got Element name '" + reader.LocalName + "'");
		}
		#endregion
		#region constructors
		#region default

		/// <summary>
		/// Within this class, the Expressions static fields use this constructor only as a delegate
		/// target for reading MethodInfo handles; such an instance has no arrays and no info.
		/// </summary>
		private StateContainer()
		{
		}

		#endregion

		#region defined
		/// <summary>
		/// Sizes the element array, and the metric array when the info has metric values, from
		/// info.ValuesCount; everything tied to a session is left for Initialize.
		/// </summary>
		public StateContainer(IContainerInfo info)
		{
			_info = info;
			_childElements = new IStateElement[info.ValuesCount];
			_parentContexts = new Dictionary<IStateElement, IContainerContext>();
			if (info.ContainsMetricValues)
				_ruleMetricValues = new bool?[info.ValuesCount];
		}
		#endregion
		#endregion

		#region Extensions for IxbeLix.Runtime.SessionState
		/// <summary>
		/// Binds the container to a session and bound provider, resets every piece of per-instance
		/// bookkeeping, and re-initializes elements that were already created. The root element, if
		/// present, is initialized from the parameters before the fields are assigned. _parentField
		/// is resolved only when still null, so it survives a later Initialize, while the parent
		/// contexts are cleared at the end.
		/// </summary>
		public void Initialize(SessionState sessionState, IBoundStateProvider boundProvider, BoundStateSettings stateSettings, EntityOrigin origin, Guid createdByScopeId)
		{
			_rootElement?.Initialize(boundProvider, stateSettings);
			_sessionState = sessionState;
			_boundProvider = boundProvider;
			_boundSettings = stateSettings;
			// The provider learns about this container before the parent field element is built
			// below, so the element factory sees the new provider and settings.
			_boundProvider?.Initialize(this);

			if (_parentField == null && ContainerInfo.ParentContainerFieldInfo != null)
			{
				_parentField = (ContainerElement) GetElement(_info.ParentContainerFieldInfo);
			}

			_origin = origin;
			// GetHashCode derives from this id, so a container kept in a hashed collection must
			// not be initialized again while it is stored there.
			_containerId = Guid.NewGuid();
			// -1 marks both sequences as unset until the TypeLoadSequence and LoadSequence setters
			// assign them.
			_containerTypeLoadSequence = -1;
			_loadSequence = -1;
			_elementId = null;
			_instanceId = null;
			_implicitParentCounter = 0;
			_lastResetCheckpoint = 0;
			_isExecuting = false;
			_stateWasReinitialized = false;
			_nextRingToProcess = 0;
			_currentRing = null;
			_isOrphaned = false;
			_orphanCheckId = Guid.Empty;
			_createdByScopeId = createdByScopeId;

			foreach (var stateElement in _childElements)
				stateElement?.Initialize(boundProvider, stateSettings);

			_parentContexts.Clear();
		}

		/// <summary>
		/// BoundValue is read before the provider is cleared because the session needs it to drop
		/// the container's bound-value entry. At session end that removal is skipped and only the
		/// local references are released.
		/// </summary>
		public void Uninitialize(SessionState sessionState, bool isSessionEnd)
		{
			var boundValue = this.BoundValue;
			if (_ruleMetricValues != null)
				Array.Clear(_ruleMetricValues, 0, _ruleMetricValues.Length);
			_parentContexts.Clear();
			_currentRing = null;
			_boundProvider = null;
			_boundSettings = null;
			_sessionState = null;
			if (!isSessionEnd)
				sessionState.RemoveContainerFromSession(_containerId, boundValue);
		}

		/// <summary>
		/// ExecuteStart and ExecuteEnd bracket a run of this container; in between CanExecute
		/// returns false.
		/// </summary>
		public void ExecuteStart()
		{
			_stateWasReinitialized = false;
			_isExecuting = true;
		}

		public void ExecuteEnd()
		{
			_isExecuting = false;
		}

		/// <summary>
		/// Setting the type load sequence also rebuilds _elementId from the info name and the
		/// sequence, so GetElementId returns null for entity containers until this is set.
		/// </summary>
		public int TypeLoadSequence
		{
			get => _containerTypeLoadSequence;
			set
			{
				_containerTypeLoadSequence = value;
				_elementId = ElementIdentifier.FormatEntityId(_info.Name, _containerTypeLoadSequence);
			}
		}

		public int LoadSequence
		{
			get { return _loadSequence; }
			set { _loadSequence = value; }
		}

		public int NextRingToProcess
		{
			get { return _nextRingToProcess; }
			set { _nextRingToProcess = value; }
		}

		public AgendaRing CurrentRing
		{
			get { return _currentRing; }
			set { _currentRing = value; }
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as StateContainer);
		}

		/// <summary>
		/// Two containers are equal when their load sequences match; null is never equal.
		/// </summary>
		public bool Equals(StateContainer container)
		{
			return container != null && container._loadSequence == _loadSequence;
		}

		public override int GetHashCode()
		{
			return _containerId.GetHashCode();
		}

		/// <summary>
		/// The field is assigned before the session re-indexes the container from the old to the
		/// new id; if that throws, the old value is restored and the exception rethrown, so the
		/// field and the session index stay in step.
		/// </summary>
		public string InstanceId
		{
			get => _instanceId;
            set
            {
				var currInstanceId = _instanceId;
				_instanceId = value;
                try
                {
					_sessionState.SetInstanceIdForContainer(this, currInstanceId, value);
				}
                catch
                {
					// roll back to original
					_instanceId = currInstanceId;
					throw;
				}
			}
		}

		public IContainerInfo ContainerInfo => _info;

		public Guid ContainerId => _containerId;

		public SessionState SessionState => _sessionState;

		public override string ToString()
		{
			return GetElementId();
		}

		/// <summary>
		/// Example: with NextRingToProcess 2, a scope on ring 1 gives false and a scope on ring 2
		/// gives true, as long as the container is not mid-execution.
		/// </summary>
		public bool CanExecute(DependencyScope scope)
		{
			return _nextRingToProcess <= scope.Ring && !_isExecuting;
		}

		/// <summary>
		/// Queues the container on the agenda, passing whether its state was reinitialized, and
		/// resets execution counts of its created executable elements. For a rule set that owns its
		/// dependencies and is not active for this container, every pending retractable action of
		/// that element is marked for removal.
		/// </summary>
		public void PrepareForNextExecute()
		{
			_sessionState.AddToAgenda(this, _stateWasReinitialized);

			foreach (var element in _childElements)
			{
				if (element is IExecutableElement)
				{
					var executableElement = (IExecutableElement) element;
					executableElement.ResetExecutionCount();

					var ruleSetInfo = executableElement.ExecutableInfo as IRuleSetInfo;
					if (ruleSetInfo != null && ruleSetInfo.DependencyOwner && 
					    !SessionState.IsRuleSetActive(this, ruleSetInfo))
					{
						var retractableActions = SessionState.GetPendingRetractableActions(element);
						foreach (var retractableAction in retractableActions)
						{
							SessionState.MarkRetractableActionForRemoval(retractableAction);
						}
					}
				}
			}
		}

		// Id for the current container instance
		public string GetElementId()
		{
			// Entity containers and independent rule sets use the formatted id from
			// TypeLoadSequence. A context container looks, among the parent contexts of the
			// container in its context-child field, for the one whose ContextContainer is this
			// container and uses that context's id.
			switch (_info.ValueClass)
			{
				case ValueClass.EntityContainer:
				case ValueClass.IndependentRuleset:
					return _elementId;
				case ValueClass.ContextContainer:
					var contextContainerInfo = (IContextContainerInfo)ContainerInfo;
					// SingleOrDefault throws if more than one context points at this container,
					// and falls back to _elementId when none does.
					var containerContext = ((ContainerElement)GetElement(contextContainerInfo.ContextChildContainerFieldInfo)).GetCachedValue().GetParentContexts().SingleOrDefault(parentContext => parentContext.ContextContainer != null && parentContext.ContextContainer.ContainerId == ContainerId);
					return containerContext != null ? containerContext.ElementId : _elementId;
				default:
					// A collection member container takes the id of its first collection-member
					// key, or _elementId when it has none.
					if (ContainerInfo.ValueClass == ValueClass.Collection)
					{
						var collectionMemberElement = _parentContexts.Keys.OfType<CollectionMemberElement>().FirstOrDefault();
						return collectionMemberElement != null ? collectionMemberElement.GetElementId() : _elementId;
					}

					// For other containers SingleOrDefault throws when there is more than one
					// parent context; with none the formatted id is used.
					var containerContext1 = GetParentContexts().SingleOrDefault();
					return containerContext1?.ElementId ?? _elementId;
			}
		}

		// All Id's for the current container instance.
		// this list is ordered by the depth in the container state. This is important for
		// the StateRefreshObserver as it indexes observations by hierarchy.
		public string[] GetAllElementIds()
		{
			// The container's own id is listed only for entity, independent rule set and context
			// containers, followed by every id of each parent context.
			var ids = new List<string>();
			if (ContainerInfo.ValueClass == ValueClass.EntityContainer ||
				ContainerInfo.ValueClass == ValueClass.IndependentRuleset ||
				ContainerInfo.ValueClass == ValueClass.ContextContainer)
			{
				ids.Add(GetElementId());
			}

			ids.AddRange(_parentContexts.Values.SelectMany(ctxt => ctxt.GetAllElementIds()));

			// Depth is the count of '/' and '[' characters; for example "A" has 0, "A/B" 1 and
			// "A/B[2]" 2. OrderBy keeps the input order among ids of equal depth.
			return
				ids.Select(
					id =>
					new Tuple<int, string>(id.Count(ch => (ch == '/' || ch == '[')), id))
				.OrderBy(tuple => tuple.Item1)
					.Select(tuple => tuple.Item2)
				.ToArray();
		}

		/// <summary>
		/// Null when the container has no parent field or the field holds no container.
		/// </summary>
		public StateContainer GetImplicitParent()
		{
			return _parentField?.GetCachedValue();
		}

		public IEnumerable<IContainerContext> GetParentContexts()
		{
			return _parentContexts.Values;
		}

		/// <summary>
		/// Null when no bound provider is attached, which is also the case after Uninitialize.
		/// </summary>
		public IBoundValue BoundValue => _boundProvider?.BoundMember;

		public bool IsSameBoundValue(object candidate)
		{
			return _boundProvider != null && _boundProvider.IsSameBoundValue(candidate);
		}

		public IStateElement GetRootElement()
		{
			if (_rootElement == null)
				_rootElement = new RootStateElement(this);

			return _rootElement;
		}

		/// <summary>
		/// An info whose id equals the container's own resolves to the root element, a value info
		/// to its child element, and anything else throws the mismatch error.
		/// </summary>
		public IStateElement GetElementByExecutableInfo(IExecutableInfo executableInfo)
		{
			if (executableInfo.InfoId == _info.InfoId)
				return GetRootElement();

			var valueInfo = executableInfo as IValueInfo;
			if (valueInfo != null)
				return GetElement(valueInfo);

			throw CreateIncorrectValueInfoAccessException(executableInfo.InfoId);
		}

		/// <summary>
		/// The ownership check in CreateElement runs only when the slot is still empty; later calls
		/// return the cached element for that ordinal.
		/// </summary>
		public IStateElement GetElement(IValueInfo valueInfo)
		{
			var element = _childElements[valueInfo.ElementOrdinal];
			if (element != null)
				return element;
			element = CreateElement(valueInfo);
			_childElements[valueInfo.ElementOrdinal] = element;
			return element;
		}

		/// <summary>
		/// Same caching as GetElement, with the value info found through the container info's
		/// OrdinalValues.
		/// </summary>
		public IStateElement GetElementByOrdinal(int ordinal)
		{
			var element = _childElements[ordinal];
			if (element != null)
				return element;
			element = CreateElement(ContainerInfo.OrdinalValues[ordinal]);
			_childElements[ordinal] = element;
			return element;
		}

		/// <summary>
		/// Reports only whether the element was created; it never creates one.
		/// </summary>
		public bool HasElement(IValueInfo valueInfo)
		{
			return _childElements[valueInfo.ElementOrdinal] != null;
		}

		/// <summary>
		/// Any info that is not this container's own is cast to IValueInfo, so a non-value info
		/// throws an InvalidCastException.
		/// </summary>
		public IStateElement GetElementByIInfo(IInfo info)
		{
			return info.InfoId != _info.InfoId ? GetElement((IValueInfo)info) : GetRootElement();
		}

		// Used to reset values when 'resuming'
		public void NullAllFieldValues(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			var fieldElements = _info.Values.Select(GetElement);
			foreach (var element in fieldElements)
			{
				var element1 = element as CollectionElement;
				if (element1 != null)
				{
					var stateCollection = element1.GetCachedValue();
					stateCollection?.Clear(scope, frameId, valueStack);
				}
				else
				{
					element.SetValue(null, scope, frameId, valueStack);
				}
			}
		}

		/// <summary>
		/// Chooses how the new child gets its default bound value from the field's bound behavior:
		/// without parent storage a fresh instance of the container's authored bound type, with
		/// parent storage the provider's default for the field, and with any other behavior no
		/// accessor. The child is created with internal origin and this container's creator scope
		/// id; it is not stored in the field here.
		/// </summary>
		public StateContainer CreateChildContainer(IValueInfo info, object boundValue, DependencyScope scope, long frameId)
		{
			var fieldInfo = (ContainerElement)GetElement(info);

			Func<object> defaultValueAccessor = null;

			switch (fieldInfo.BoundBehavior)
			{
				case BoundStateValueBehavior.BoundWithNoParentStorage:
					defaultValueAccessor = () =>
						GetDefaultAuthoredValueForContainer((IContainerInfo) fieldInfo.ElementInfo.DataType);
					break;
				case BoundStateValueBehavior.BoundWithParentStorage:
					defaultValueAccessor = () =>
						_boundProvider.GetDefaultValueForField((IFieldInfo) fieldInfo.ElementInfo);
					break;
			}

			var childContainer = SessionState.CreateContainer((IContainerInfo) fieldInfo.ElementInfo.DataType, scope,
				frameId, EntityOrigin.Internal, boundValue, defaultValueAccessor, false, true, CreateByScopeId);

			return childContainer;
		}

		/// <summary>
		/// The read uses a no-dependency scope so the lookup itself records no dependency, while
		/// the store of a new child uses the caller's scope so the assignment is tracked. An
		/// existing child is reinitialized only when asked to.
		/// </summary>
		public StateContainer GetOrCreateChildContainer(IValueInfo info, object boundValue, DependencyScope scope, long frameId, IValueStack valueStack, bool reInitializeValues)
		{
			var contextfreeScope = scope.CreateNoDepsScope();
			var element = GetElement(info);
			var childContainer = (StateContainer) element.GetValue(contextfreeScope, frameId, valueStack);
			if (childContainer == null)
			{
				childContainer = CreateChildContainer(info, boundValue, contextfreeScope, frameId);
				element.SetValue(childContainer, scope, frameId, valueStack);

			}
			else if (reInitializeValues)
			{
				childContainer.ReinitializeValues(scope, frameId);
			}

			return childContainer;
		}

		/// <summary>
		/// Returns null when no bound type name is authored. When the type cannot be resolved, the
		/// name is parsed so the error can say whether the assembly or only the type failed to
		/// load.
		/// </summary>
		public static object GetDefaultAuthoredValueForContainer(IContainerInfo info)
		{
			if (string.IsNullOrWhiteSpace(info.BoundTypeName))
				return null;

			var type = TypeUtils.GetType(info.BoundTypeName);
			if (type == null)
			{
				var assemblyQualifiedTypeName = AssemblyQualifiedTypeName.Parse(info.BoundTypeName);
				var assembly = TypeUtils.GetAssembly(assemblyQualifiedTypeName.AssemblyName);
				if (assembly == null)
					throw IntegrationExceptionFactory.StateUnableToLoadBoundAssemblySpecifiedForEntity(assemblyQualifiedTypeName.AssemblyName, AssemblyDef.GetDefaultEndPointAssembliesDir(), info.Name);

				throw IntegrationExceptionFactory.StateUnableToLoadBoundTypeSpecifiedForEntity(info.BoundTypeName, AssemblyDef.GetDefaultEndPointAssembliesDir(), info.Name);
			}

			return TypeUtils.CreateInstance(type);
		}
		#endregion

		#region Container format (de)serialization support
		#region JSON Support
		/// <summary>
		/// Reads the JSON into every element, with no selector.
		/// </summary>
		public void ReadJson(string json, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack)
		{
			ReadJson(json, origin, scope, frameId, stack, null);
		}

		/// <summary>
		/// Rejects null or blank input. With no provider or no authored bound type, values are
		/// reinitialized and the JSON is mapped over the root with the overwrite strategy, filtered
		/// by the selector. With an authored bound type, Json.NET builds a new object of the
		/// current bound object's runtime type and UpdateBoundObject swaps it in; when there is no
		/// current bound object the input is ignored.
		/// </summary>
		public void ReadJson(string json, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack, Predicate<IStateElement, int> selector)
		{
			if (string.IsNullOrWhiteSpace(json))
				throw EngineExceptionFactory.JsonStringCannotBeNullOrEmpty();

			scope = scope.CreateNoDepsScope();
			if (_boundProvider == null || !_boundProvider.BoundMember.UsesAuthoredBoundType)
			{
				ReinitializeValues(scope, frameId);
				JsonValueMapper.Map(json, JsonValueMapper.MergeStrategy.Overwrite, GetRootElement(), scope, frameId, stack, selector);
			}
			else
			{
				if (BoundValue.Value != null)
				{
					var testObject = JsonConvert.DeserializeObject(json, _boundProvider.BoundMember.Value.GetType());
					TypeUtils.InvokeWithRegisteredAssemblyHandler(() => { UpdateBoundObject(testObject, scope, frameId); });
				}
			}
		}
		#endregion
		#region Xml Support
		/// <summary>
		/// Rejects null or blank input, then reads through a reader built with the schema-based
		/// settings.
		/// </summary>
		public void ReadXml(string xml, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack)
		{
			if (string.IsNullOrWhiteSpace(xml))
				throw EngineExceptionFactory.XmlStringCannotBeNullOrEmpty();

			using (var reader = XmlReader.Create(new StringReader(xml), GetReadXmlSettings(scope.Engine)))
				ReadXml(reader, origin, scope, frameId, stack);
		}

		/// <summary>
		/// The element is written out to text and parsed again so the same validation settings
		/// apply as for string input.
		/// </summary>
		public void ReadXml(XElement xml, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack)
		{
			using (var reader = XmlReader.Create(new StringReader(xml.ToString()), GetReadXmlSettings(scope.Engine)))
				ReadXml(reader, origin, scope, frameId, stack);
		}

		/// <summary>
		/// Fails up front with FileNotFoundException; the file is opened read-only and other
		/// readers may share it.
		/// </summary>
		public void ReadXml(FileInfo path, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack)
		{
			if (!path.Exists)
				throw new FileNotFoundException("XML file not found: " + path.FullName, path.FullName);

			using (var stream = path.Open(FileMode.Open, FileAccess.Read, FileShare.Read))
			using (var reader = XmlReader.Create(stream, GetReadXmlSettings(scope.Engine)))
				ReadXml(reader, origin, scope, frameId, stack);
		}

		/// <summary>
		/// Both branches run in a no-dependency scope. The engine's state serializer is used when
		/// the schema asks for it or when there is no authored bound type, and values are
		/// reinitialized first so fields missing from the XML do not keep their old values.
		/// Otherwise the schema's serializer builds a new object of the current bound object's type
		/// and UpdateBoundObject swaps it in; with no current bound object nothing is read.
		/// </summary>
		public void ReadXml(XmlReader reader, EntityOrigin origin, DependencyScope scope, long frameId, IValueStack stack)
		{
			scope = scope.CreateNoDepsScope();
			
			// Clear the internal state of the XmlReader and position it on the data
			reader.MoveToContent();

			var schemaInfo = ContainerInfo.SchemaEndPointXmlInfo;
			if (schemaInfo.Serializer == ContainerSerializer.StateContainerXmlSerializer || _boundProvider == null || !_boundProvider.BoundMember.UsesAuthoredBoundType)
			{
				ReinitializeValues(scope, frameId);
				scope.Engine.XmlSerializer.ReadXml(reader, this, scope, frameId, stack);
			}
			else
			{

				if (BoundValue.Value != null)
				{
					switch (schemaInfo.Serializer)
					{
						case ContainerSerializer.XmlSerializer:
							var xs = new XmlSerializer(BoundValue.Value.GetType());
							TypeUtils.InvokeWithRegisteredAssemblyHandler(()=>UpdateBoundObject(xs.Deserialize(reader), scope, frameId)); 
							break;
						case ContainerSerializer.DataContractSerializer:
							// No known types, an object graph limit of int.MaxValue, extension
							// data kept, object references preserved, and the custom surrogate for
							// the types it handles.
							var dcs = new DataContractSerializer(BoundValue.Value.GetType(), new Type[] { }, int.MaxValue, false, true, new CustomDataContractSurrogate());
							TypeUtils.InvokeWithRegisteredAssemblyHandler(()=>UpdateBoundObject(dcs.ReadObject(reader), scope, frameId));
							break;
						case ContainerSerializer.BinaryFormatter:
							// Checks for the wrapper element, moves to the base64 content, decodes
							// the object, and then requires and consumes the matching end element,
							// which is the shape WriteXml produces.
							AssertNameCheckReadStartElement(BinaryFormattedDataElementName, reader);
							reader.Read();
							reader.MoveToContent();
							TypeUtils.InvokeWithRegisteredAssemblyHandler(()=>UpdateBoundObject(BinaryFormatterUtility.GetObjectFromBinaryBase64Reader(reader), scope, frameId));
							reader.MoveToContent();
							AssertNameCheckReadEndElement(BinaryFormattedDataElementName, reader);
							break;
						default:
							throw IntegrationExceptionFactory.StateCannotReadXMLWithUnhandledSerializer(schemaInfo.Serializer.ToString());
					}
				}
			}
			// Ensure the XmlReader is positioned after the exit event.
			reader.MoveToContent();
		}

		/// <summary>
		/// Chooses the serializer by the same test as ReadXml so that output can be read back. For
		/// authored bound types with no current bound object, nothing is written.
		/// </summary>
		public void WriteXml(XmlWriter writer, XmlQualifiedName outerElementName, DependencyScope scope, long frameId, IValueStack stack)
		{
			scope = scope.CreateNoDepsScope();
			var schemaInfo = ContainerInfo.SchemaEndPointXmlInfo;
			if (schemaInfo.Serializer == ContainerSerializer.StateContainerXmlSerializer || _boundProvider == null || !_boundProvider.BoundMember.UsesAuthoredBoundType)
			{
				scope.Engine.XmlSerializer.WriteXml(writer, this, outerElementName, scope, frameId, stack);
			}
			else
			{
				if (BoundValue.Value != null)
				{
					switch (schemaInfo.Serializer)
					{
						case ContainerSerializer.XmlSerializer:
							// Raw System.Xml.Serialization
							if (!ContainerInfo.SchemaEndPointXmlInfo.AllowDuplicateEntityRenderingOnWriteXml)
								CheckForDuplicateContainers(scope, frameId, stack);
							var xs = new XmlSerializer(BoundValue.Value.GetType());
							xs.Serialize(writer, BoundValue.Value);
							break;
						case ContainerSerializer.DataContractSerializer:
							// References are preserved on write, matching the read settings, so
							// shared objects in the graph are written once.
							var serializerSettings = new DataContractSerializerSettings
							{
								MaxItemsInObjectGraph = int.MaxValue,
								PreserveObjectReferences = true
							};

							var dcs = new DataContractSerializer(BoundValue.Value.GetType(), serializerSettings);

							dcs.WriteObject(writer, BoundValue.Value);
							break;
						case ContainerSerializer.BinaryFormatter:
							// The wrapper element gives ReadXml the name it checks for around the
							// base64 payload.
							writer.WriteStartElement(BinaryFormattedDataElementName);
							BinaryFormatterUtility.ObjectToXmlBinaryBase64Writer(BoundValue.Value, writer, "http://www.ixbelix.example/XmlSchema/Schema");
							writer.WriteEndElement();
							break;
						default:
							throw IntegrationExceptionFactory.StateCannotWriteXMLWithUnhandledSerializer(schemaInfo.Serializer.ToString());
					}
				}
			}
		}

		/// <summary>
		/// Creates or truncates the file with exclusive access and writes indented XML.
		/// </summary>
		public void WriteXml(FileInfo path, XmlQualifiedName outerElementName, DependencyScope scope, long frameId, IValueStack stack)
		{
			var settings = new XmlWriterSettings
			{
				Indent = true
			};

			// Write out xml to file
			using (var outputStream = path.Open(FileMode.Create, FileAccess.Write, FileShare.None))
			using (var writer = XmlWriter.Create(outputStream, settings))
				WriteXml(writer, outerElementName, scope, frameId, stack);
		}

		/// <summary>
		/// The validator is seeded with this container and then handed every container reachable
		/// through container-valued fields.
		/// </summary>
		private void CheckForDuplicateContainers(DependencyScope scope, long frameId, IValueStack stack)
		{
			var validator = new StateContainerSerializationValidator(this);
			
			CheckForDuplicateContainersImpl(this, validator, scope, frameId, stack);
		}

		/// <summary>
		/// Each container is added to the validator before its fields are visited and removed
		/// afterwards, so the validator holds only the containers on the current branch. System and
		/// primitive fields are skipped. Reading the field values creates their elements if they
		/// are missing.
		/// </summary>
		private void CheckForDuplicateContainersImpl(StateContainer container, StateContainerSerializationValidator validator, DependencyScope scope, long frameId, IValueStack stack)
		{
			validator.Add(container);

			// Iterate all fields looking for container values
			foreach (var field in container.ContainerInfo.Fields)
			{
				if (field.IsSystemField || field.DataType.IsPrimitive)
					continue; // skip these

				var element = container.GetElement(field);

				if (field.IsCollection)
				{
					var collectionElement = (CollectionElement) element;
					var collection = collectionElement.GetTypedValue(scope, frameId, stack);

					var count = collection.Count;
					if (count == 0)
						continue;

					// Collection members are one-based, so a count of 3 visits members 1, 2 and 3.
					for (int i = 1; i <= count; i++)
					{
						var childContainer = collection.GetMember(i);
						
						validator.ValidateField(field, childContainer);
						CheckForDuplicateContainersImpl(childContainer, validator, scope, frameId, stack);
					}
				}
				else
				{
					var childContainer = element.GetValue(scope, frameId, stack) as StateContainer;
					if (childContainer != null)
					{
						validator.ValidateField(field, childContainer);
						CheckForDuplicateContainersImpl(childContainer, validator, scope, frameId, stack);
					}
				}
			}

			validator.Remove(container);
		}
		#endregion
		#region JSON Support
		/// <summary>
		/// Whenever a bound provider is attached, the bound object itself is serialized by Json.NET
		/// and a null bound object throws. Otherwise the state container serializer writes the
		/// elements in a no-dependency scope, filtered by the selector.
		/// </summary>
		public string GetJson(DependencyScope scope, long frameId, IValueStack stack, Predicate<IFieldInfo, int> selector)
		{
			if (BoundValue != null)
			{
				if (BoundValue.Value == null)
					throw EngineExceptionFactory.UnableToSerializeNullValue();
				return JsonConvert.SerializeObject(BoundValue.Value);
			}

			// Write out JSON to string
			using (var outputString = new StringWriter())
			{
				using (JsonTextWriter jsonWriter = new JsonTextWriter(outputString))
				{
					var serializer = new StateContainerJsonSerializer();
					serializer.WriteJson(jsonWriter, this, scope.CreateNoDepsScope(), frameId, stack, selector);
				}
				return outputString.ToString();
			}
		}
		#endregion
		#region Xml Support
		/// <summary>
		/// The writer is disposed before the builder is read so every buffered node is flushed.
		/// Writing to a StringBuilder makes the XML declaration report UTF-16.
		/// </summary>
		public string GetXml(bool formatted, bool omitXmlDeclaration, XmlQualifiedName outerElementName, DependencyScope scope, long frameId, IValueStack stack)
		{
			var settings = new XmlWriterSettings
			{
				Indent = formatted,
				OmitXmlDeclaration = omitXmlDeclaration
			};

			var sb = new StringBuilder();

			using (var writer = XmlWriter.Create(sb, settings))
				WriteXml(writer, outerElementName, scope, frameId, stack);

			return sb.ToString();
		}

		/// <summary>
		/// Serializes with the default outer element name, parses the result, and returns only the
		/// children of the document element; it returns null if there is no document element.
		/// </summary>
		public string GetInnerXml(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			var x = new XmlDocument();
			x.LoadXml(GetXml(formatted: false, omitXmlDeclaration: false, outerElementName: null, scope: scope, frameId: frameId, stack: valueStack));
			return x.DocumentElement?.InnerXml;
		}

		/// <summary>
		/// Uses the temporary-state serializer instead of the container's schema-driven one, with
		/// indentation as requested.
		/// </summary>
		public string GetTempXml(bool formatted, DependencyScope scope, long frameId, IValueStack stack)
		{
			var settings = new XmlWriterSettings
			{
				Indent = formatted
			};

			var sb = new StringBuilder();

			using (var writer = XmlWriter.Create(sb, settings))
				TempStateXmlSerializer.WriteTempXml(writer, this, scope, frameId, stack);

			return sb.ToString();
		}

		#endregion

		#endregion

		/// <summary>
		/// The provider is replaced by one for the new object's runtime type, elements are
		/// reinitialized against it, and the session re-keys the container from the old bound
		/// object to the new one. The new object is then pushed into each referencing parent's
		/// bound object: a field context sets the named member, a collection-member context sets
		/// the list slot. A null new object throws at GetType.
		/// </summary>
		public void UpdateBoundObject(Object newBoundObject, DependencyScope scope, long frameId)
		{
			var oldBoundObject = _boundProvider.BoundMember.Value;
			_boundProvider = _boundSettings.GetProviderForBoundValue(newBoundObject, newBoundObject.GetType(), _info, scope.Engine.Arguments.DelegateCache);
			ReinitializeValues(scope, frameId);
			_sessionState.UpdateBoundValueForContainer(oldBoundObject, this);

			// Propagate changes through parents
			foreach (var context in _parentContexts.Keys.ToArray())
			{
				var parentContext = context as ContainerElement;
				if (parentContext != null)
				{
					// For a field context this is the container that holds the referencing field;
					// containers without a bound value are skipped.
					var childContainer = context.Container;
					if (childContainer == null || childContainer.BoundValue == null)
						continue;
					var fieldInfo = parentContext.ElementInfo;
					childContainer.BoundValue.SetValue(fieldInfo.Name, newBoundObject, scope.Engine);
				}
				else
				{
					var collection = ((CollectionMemberElement) context).Collection.GetCachedValue();
					if (collection.BoundValue != null)
						collection.BoundValue.SetCollectionMember(((CollectionMemberElement) context).MemberIndex - 1, newBoundObject);
				}
			}
		}

		/// <summary>
		/// Runs the walk with fresh sets, adds everything it visited to previousSearch so later
		/// calls skip those containers, and adds the roots found; when a walk finds only cycles,
		/// the circle entry points stand in as roots.
		/// </summary>
		public void FindRoots(HashSet<StateContainer> previousSearch, HashSet<StateContainer> knownRoots)
		{
			var newSearch = new HashSet<StateContainer>();
			var rings = new HashSet<StateContainer>();
			var circles = new HashSet<StateContainer>();

			FindRoots(newSearch, previousSearch, rings, circles);

			previousSearch.UnionWith(newSearch);
			knownRoots.UnionWith(rings.Count == 0 ? circles : rings);
		}

		/// <summary>
		/// The checked set stops repeat visits through cycles, and the depth counter is shared by
		/// reference across the recursion. System, temp and write-only fields and elements that
		/// were never created are skipped. When recursive, the walk goes down into a field's
		/// container or collection members whether or not the refresh changed anything.
		/// </summary>
		public void RefreshBoundState(bool recursive, DependencyScope scope, long frameId, IValueStack stack, ref int stateRefreshStackDepth, HashSet<StateContainer> checkedContainers)
		{
			// prevent infinite loops
			if (checkedContainers.Contains(this))
				return;
			checkedContainers.Add(this);

			// blow up if beyond limits
			if (stateRefreshStackDepth++ >= Constants.LogicalThreadStackDepthLimit)
				throw new StackOverflowException(string.Format("Maximum state refresh stack depth exceeded ({0} limit).", Constants.LogicalThreadStackDepthLimit));

			foreach (IFieldInfo fieldInfo in ContainerInfo.Fields)
			{
				if (fieldInfo.IsSystemField || fieldInfo.IsMarkedAsTempField || fieldInfo.StateValueIsWriteOnly)
					continue;

				var element = _childElements[fieldInfo.ElementOrdinal];
				if (element == null)
					continue;

				// refresh the state on this level, then, when recursive, the members and the
				// child container too, whether or not this level changed.
				element.TryRefreshBoundValue(scope, frameId, stack);
				if (!recursive)
					continue;

				if ((fieldInfo).DataType.IsContainer)
				{
					var container = ((IStateElement<StateContainer>)element).GetCachedValue();
					container?.RefreshBoundState(true, scope, frameId, stack, ref stateRefreshStackDepth, checkedContainers);
				}
				else if ((fieldInfo).DataType.IsCollection)
				{
					var collection = ((IStateElement<StateCollection>)element).GetCachedValue();
					if (collection != null)
					{
						foreach (var memberContainer in collection.GetMembers())
							memberContainer.MemberValue.RefreshBoundState(true, scope, frameId, stack, ref stateRefreshStackDepth, checkedContainers);
					}
				}
			}

			stateRefreshStackDepth--;
		}

		/// <summary>
		/// Once set, the container counts as rooted and is never found orphaned until Initialize
		/// sets a new origin.
		/// </summary>
		public void SetRootOrigin()
		{
			_origin = EntityOrigin.RootSDK;
		}

		/// <summary>
		/// Starts a depth-first walk that applies defaults at every nesting level, with container
		/// ids as the visited set.
		/// </summary>
		public void ApplyDefaultValuesAfterStateLoad(DependencyScope scope, long frameId, IValueStack valueStack)
		{
			ApplyDefaultValuesAfterStateLoad_Recurse(this, scope, frameId, valueStack, new HashSet<Guid>());
		}

		/// <summary>
		/// Complex field containers are followed when their value is readable and not null, and
		/// collections only when readable and already assigned, so unassigned collections are not
		/// created by this walk. Defaults are applied through the engine's session state.
		/// </summary>
		private void ApplyDefaultValuesAfterStateLoad_Recurse(StateContainer container, DependencyScope scope, long frameId, IValueStack valueStack, HashSet<Guid> visitedContainers)
		{
			// Avoid infinite recursion
			if (!visitedContainers.Add(container.ContainerId))
				return;

			// Apply defaults at this nesting level
			scope.Engine.SessionState.ApplyDefaults(container, scope.Engine, frameId);

			// Visit nested containers
			foreach (var field in container.ContainerInfo.Fields)
			{
				if (field.DataType.ValueClass == ValueClass.ComplexFieldContainer)
				{
					var element = container.GetElement(field);
					if (element.CanGetValue)
					{
						var childContainer = (StateContainer) element.GetValue(scope, frameId, valueStack);
						if (childContainer != null)
							ApplyDefaultValuesAfterStateLoad_Recurse(childContainer, scope, frameId, valueStack, visitedContainers);
					}
				}
				else if (field.DataType is ICollectionInfo)
				{
					var element = container.GetElement(field);
					if (element.CanGetValue && element.HasBeenAssigned)
					{
						var collection = (StateCollection) element.GetValue(scope, frameId, valueStack);
						foreach (var childContainer in collection.GetMembers())
							ApplyDefaultValuesAfterStateLoad_Recurse(childContainer.MemberValue, scope, frameId, valueStack, visitedContainers);
					}
				}
			}
		}

		/// <summary>
		/// The same check id marks a container already on the current walk, and it is reported as
		/// orphaned, which ends cycles. Example: A and B reference only each other, both of
		/// circular types and neither rooted. A stores the id and asks B, B asks A, and A answers
		/// true because it holds the same id, so both end up orphaned. A parent whose type cannot
		/// be circular counts as an anchor at once.
		/// </summary>
		public bool IsOrphaned(Guid orphanCheckId)
		{
			// If rooted for any reason, then it is definitely not orphaned
			if (IsRootedToSdk)
				return false;

			// If this container has already been checked and not found to be rooted, then we're done
			if (_isOrphaned || _orphanCheckId == orphanCheckId)
				return true;

			_orphanCheckId = orphanCheckId;

			// If nothing references this container, then it is definitely orphaned
			if (_parentField == null && _parentContexts.Count == 0)
			{
				_isOrphaned = true;
				return true;
			}

			// Check each parent. If each parent is orphaned, then this container is orphaned. Recurse.
			foreach (var parentContext in _parentContexts.Values)
			{
				// If parent is not a circular type, then this container is immediately determined to be not orphaned
				if (!parentContext.Element.Container.ContainerInfo.CanHaveCircularReference)
					return false;

				// If any parent is not orphaned, then this container is not orphaned
				if (!parentContext.Element.Container.IsOrphaned(orphanCheckId))
					return false;
			}

			_isOrphaned = true;
			return true;
		}

		public bool IsRootedToSdk => _origin == EntityOrigin.RootSDK;

		public bool IsConnectedToSessionState => _sessionState != null;

		/// <summary>
		/// Does nothing once the container is detached. Child elements except parent fields and the
		/// root element are uninitialized and the parent field is cleared. Outside session end,
		/// each nested context container is removed and the container leaves its ring and its
		/// executable elements leave their sub-rings. Uninitialize then runs with the saved
		/// session.
		/// </summary>
		public void RemoveFromSessionState(DependencyScope scope, long frameId, bool isSessionEnd)
		{
			if (_sessionState == null)
				return;

			var sessionStateSaved = _sessionState;
			// Clearing this first means a recursive call that comes back to this container through
			// a cycle returns at the check above.
			_sessionState = null;

			scope.Engine.Instrument_ContainerRemoved(this, frameId);
			scope.OnContainerRemoved(this, frameId);

			// Propagate to elements
			foreach (var childElement in _childElements)
			{
				// In a parent/child context relationship, we don't need to propagate the change back to the parent, so ignore parent context holders
				// We could still be subject to removal if / when the last link to our parent context holder is removed, which will call this same method again, but we won't care in that use case
				if (childElement != null && !childElement.IsParentField)
					childElement.Uninitialize(isSessionEnd, scope, frameId);
			}

			_rootElement?.Uninitialize(isSessionEnd, scope, frameId);

			_parentField?.SetTypedValue(null, scope, frameId, new ValueStack());

			if (!isSessionEnd)
			{
				// When the scope of work has de-materialized, take down all nested contexts
				foreach (var parentContext in _parentContexts.Values)
				{
					parentContext.ContextContainer?.RemoveFromSessionState(scope, frameId, false);
				}

				_currentRing?.RemoveContainer(this);
				foreach (var sr in _childElements.OfType<IExecutableElement>())
					sr.CurrentSubRing?.RemoveItem(sr);
			}

			Uninitialize(sessionStateSaved, isSessionEnd);
		}

		public Guid CreateByScopeId
		{
			get { return _createdByScopeId; }
		}

		#region IAgendaItem Members

		/// <summary>
		/// Ignored once the container has left the session.
		/// </summary>
		void IAgendaItem.AgendaExecutionComplete(int ringNumber)
		{
			_sessionState?.OnRingCompleted(this, ringNumber);
		}

		IExecutableElement IAgendaItem.Element
		{
			// The cast throws if the root element does not implement IExecutableElement.
			get { return (IExecutableElement) GetRootElement(); }
		}

		int IAgendaItem.RingNumber
		{
			get { return _nextRingToProcess; }
		}

		#endregion

		/// <summary>
		/// Containers in the same ring run in load-sequence order.
		/// </summary>
		long IAgendaItem.IntraRingSequence => _loadSequence;

		/// <summary>
		/// A checkpoint no greater than the last one is ignored, so a container reached several
		/// times in one reset is processed once; for example, with 3 stored a call with 3 returns
		/// and a call with 4 runs and stores 4. Afterwards the container is queued again and marked
		/// as reinitialized.
		/// </summary>
		public void ResetWorkingMemory(bool recursive, int resetCheckpoint, DependencyScope scope, long frameId)
		{
			if (_lastResetCheckpoint >= resetCheckpoint)
				return;

			_rootElement?.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);

			foreach (var container in _childElements)
				container?.ResetWorkingMemory(recursive, resetCheckpoint, scope, frameId);

			_sessionState.AddToAgenda(this, true);
			_lastResetCheckpoint = resetCheckpoint;
		}

		/// <summary>
		/// References from fields inside context containers are not recorded as parents. A second
		/// add for the same element makes Dictionary.Add throw.
		/// </summary>
		public void AddParentContext(IStateElement element, DependencyScope scope, long frameId)
		{
			var parentContainer = element.Container;
			if (parentContainer.ContainerInfo.ValueClass == ValueClass.ContextContainer)
				return;
			var context = new FieldContext((ContainerElement)element, CreateContextContainer(element, scope, frameId));
			_parentContexts.Add(element, context);
			SetImplicitParent(element, parentContainer, scope, frameId);
		}

		/// <summary>
		/// The context gets a session-wide id, and the key is a new member element for the
		/// collection and one-based index; RemoveParentContext looks it up with a member element
		/// built the same way.
		/// </summary>
		public void AddParentContext(CollectionElement collection, int oneBasedMemberIndex, DependencyScope scope, long frameId)
		{
			var member = new CollectionMemberElement(collection, oneBasedMemberIndex);
			var context = new CollectionMemberContext(_sessionState.GetNextCollectionMemberContextId(), collection, oneBasedMemberIndex, CreateContextContainer(collection, scope, frameId));
			_parentContexts.Add(member, context);
			SetImplicitParent(collection, collection.Container, scope, frameId);
		}

		/// <summary>
		/// Mirrors the field overload of AddParentContext, including skipping context-container
		/// fields. The indexer throws KeyNotFoundException for an unknown element. A fresh check id
		/// lets IsOrphaned visit containers again, and an orphaned container removes itself from
		/// the session.
		/// </summary>
		public void RemoveParentContext(IStateElement element, DependencyScope scope, long frameId)
		{
			var parentContainer = element.Container;
			if (parentContainer.ContainerInfo.ValueClass == ValueClass.ContextContainer)
				return;

			// Take down nested contexts
			_parentContexts[element].ContextContainer?.RemoveFromSessionState(scope, frameId, false);
			_parentContexts.Remove(element);
			SetImplicitParent(element, null, scope, frameId);
			if (IsOrphaned(Guid.NewGuid()))
				RemoveFromSessionState(scope, frameId, false);
		}

		/// <summary>
		/// Same steps as the field variant, except there is no skip for context containers.
		/// </summary>
		public void RemoveParentContext(CollectionElement element, int index, DependencyScope scope, long frameId)
		{
			var member = new CollectionMemberElement(element, index);

			// Take down nested contexts
			_parentContexts[member].ContextContainer?.RemoveFromSessionState(scope, frameId, false);
			_parentContexts.Remove(member);
			SetImplicitParent(element, null, scope, frameId);
			if (IsOrphaned(Guid.NewGuid()))
				RemoveFromSessionState(scope, frameId, false);
		}

		/// <summary>
		/// Applies only when this container has a parent field and the referencing element is a
		/// field marked to cascade its parent context. Example: two such parents are added, so the
		/// counter is 2 and the field holds the second. Removing one leaves 1 with the field
		/// unchanged, and removing the other brings it to 0 and clears the field.
		/// </summary>
		public void SetImplicitParent(IStateElement element, StateContainer container, DependencyScope scope, long frameId)
		{
			if (_parentField == null)
				return;

			var valueInfo = element.ElementInfo;
			if ((valueInfo is IFieldInfo) && ((IxbeLix.Repository.Infos.FieldInfo)valueInfo).AutoCascadeParentContext)
			{
				var decrement = container == null;
				// Increment the counter when we have a container. the default value is 0,
				// so when the container goes back to null, the parent field should only
				// be set if the counter has reached 0.
				if (container == null)
					_implicitParentCounter--;
				else
					_implicitParentCounter++;

				if (!decrement || _implicitParentCounter == 0)
					_parentField.SetTypedValue(container, scope, frameId, new ValueStack());
			}
		}

		/// <summary>
		/// Picks the collection-member contexts of the given collections whose old index appears in
		/// the map, and moves each to its new one-based index. The query reads _parentContexts, so
		/// it is materialized before the dictionary changes. All old keys are removed before any
		/// new key is added; a swap such as 1 to 2 and 2 to 1 would otherwise add a key that is
		/// still present.
		/// </summary>
		public void ResetMemberContexts(IEnumerable<CollectionElement> elements, IEnumerable<IndexMapItem> indexMap)
		{
			// Take existing contexts
			var memberContextSequence = from context in _parentContexts
				where context.Key is CollectionMemberElement
				join element in elements on ((CollectionMemberElement)context.Key).Collection equals element
				select new {Element = (CollectionMemberElement) context.Key, Collection = ((CollectionMemberElement)context.Key).Collection, ContainerContext = (CollectionMemberContext) context.Value};

			var sequenceToUpdate = from item in memberContextSequence
				join indexMapItem in indexMap on item.Element.MemberIndex equals indexMapItem.OldIndex
				select new {item.Element, item.Collection, NewMemberIndex = indexMapItem.NewIndex, item.ContainerContext};

			// Replace each old member context with one keyed by the new one-based member index
			var itemsToUpdate = sequenceToUpdate.ToArray();
			foreach (var item in itemsToUpdate)
				_parentContexts.Remove(item.Element);
			foreach (var item in itemsToUpdate)
			{
				item.ContainerContext.OneBasedMemberIndex = item.NewMemberIndex;
				var newElement = new CollectionMemberElement(item.Element.Collection, item.NewMemberIndex);
				_parentContexts.Add(newElement, item.ContainerContext);
			}
		}

		/// <summary>
		/// Requires a container info with metric values, because the array is null otherwise.
		/// </summary>
		public bool RecordRuleMetricValue(int ruleElementOrdinal, bool value)
		{
			_ruleMetricValues[ruleElementOrdinal] = value;
			return value;  // so we can wrap return value in RuleSetStateElement.GetValue
		}

		/// <summary>
		/// For complex or collection member containers, dots become slashes and "$Member" is
		/// dropped; for example "Order.Lines$Member" becomes "Order/Lines".
		/// </summary>
		public string GetMetricContainerName()
		{
			return (_info.IsComplex || _info.IsCollectionMemberContainer) ? _info.Name.Replace('.', '/').Replace("$Member", "") : _info.Name;
		}
		
		/// <summary>
		/// Fills one value per schema property. Rule properties take the recorded result, which
		/// stays null if none was recorded. Field properties are read only when the element exists
		/// and has been assigned, with Date values turned into DateTime; the rest stay null.
		/// </summary>
		public Metric CreateMetric(string serviceName, Guid sessionId, string ruleAppName, CompiledRuleApplication compiledRuleApp, IElementContext elementContext)
		{
			MetricSchema metricSchema = compiledRuleApp.GetMetricSchema(_info);
			object[] values = new object[metricSchema.PropertyCount];
			for (int i = 0; i < values.Length; i++)
			{
				var property = metricSchema[i];
				if (property.IsRule)
				{
					values[i] = _ruleMetricValues[property.ElementOrdinal];
				}
				else
				{
					var element = _childElements[property.ElementOrdinal];
					if (element != null && element.HasBeenAssigned)
					{
						if (element.ElementInfo.DataType.IsDate)
						{
							var value = element.GetValue(elementContext.Scope, elementContext.FrameId, elementContext.ValueStack);
							if (value != null)
								values[i] = ((Date)value).ToDateTime();
						}
						else
						{
							values[i] = element.GetValue(elementContext.Scope, elementContext.FrameId, elementContext.ValueStack);
						}
					}
				}
			}

			return new Metric(serviceName, sessionId, ruleAppName, GetMetricContainerName(), GetElementId(), metricSchema, values);
		}

		/// <summary>
		/// Creates the element if needed and returns 0 for elements that are not executable.
		/// </summary>
		public int GetExecutionCount(IValueInfo info)
		{
			var element = GetElement(info);
			return element is IExecutableElement ? ((IExecutableElement) element).GetExecutionCount() : 0;
		}

		#region Expressions
		/// <summary>
		/// Resolves each reflection handle once: method handles come from delegates bound to a
		/// throwaway instance, and property handles come from the bodies of lambda expressions with
		/// conversions unwrapped. The helpers build call or property expressions for compiled rule
		/// code, taking scope, frame id and value stack from the compile context.
		/// </summary>
		public static class Expressions
		{
			/// <summary>
			/// The throwaway instance is only a delegate target; the MethodInfo read from it does
			/// not depend on that instance.
			/// </summary>
			private static readonly MethodInfo _getGetElementMethodInfo = ((Func<IValueInfo, IStateElement>)(new StateContainer().GetElement)).Method;
			private static readonly MethodInfo _getGetElementByOrdinalMethodInfo = ((Func<int, IStateElement>)(new StateContainer().GetElementByOrdinal)).Method;
			private static readonly MethodInfo _getGetElementByIInfoMethoInfo = ((Func<IInfo, IStateElement>)(new StateContainer().GetElementByIInfo)).Method;
			private static readonly MethodInfo _getRootElementMethodInfo = ((Func<IStateElement>)(new StateContainer().GetRootElement)).Method;
			private static readonly MethodInfo _getNullAllFieldValuesMethodInfo = ((Action<DependencyScope, long, IValueStack>)(new StateContainer().NullAllFieldValues)).Method;
			/// <summary>
			/// The delegate's signature selects the string overload among the ReadXml overloads.
			/// </summary>
			private static readonly MethodInfo _getReadXmlMethodInfo = ((Action<string, EntityOrigin, DependencyScope, long, IValueStack>)(new StateContainer().ReadXml)).Method;
			private static readonly MethodInfo _getCreateChildContainerMethodInfo = ((Func<IValueInfo, object, DependencyScope, long, StateContainer>)(new StateContainer().CreateChildContainer)).Method;
			private static readonly MethodInfo _getEnsureRemoveFromState = ((Action<DependencyScope, long, bool>)(new StateContainer().RemoveFromSessionState)).Method;
			private static readonly MethodInfo _getGetOrCreateChildContainer = ((Func<IValueInfo, object, DependencyScope, long, IValueStack, bool, StateContainer>)(new StateContainer().GetOrCreateChildContainer)).Method;
			private static readonly MethodInfo _getXmlMethodInfo = ((Func<bool, bool, XmlQualifiedName, DependencyScope, long, IValueStack, string>)(new StateContainer().GetXml)).Method;
			private static readonly MethodInfo _getJsonMethodInfo = ((Func<DependencyScope, long, IValueStack, Predicate<IFieldInfo, int>, string>)(new StateContainer().GetJson)).Method;
			private static readonly MethodInfo _getInnerXmlMethodInfo = ((Func<DependencyScope, long, IValueStack, string>)(new StateContainer().GetInnerXml)).Method;
			private static readonly MethodInfo _getElementIdMethodInfo = ((Func<string>)(new StateContainer().GetElementId)).Method;
			private static readonly MethodInfo _recordRuleMetricValue = ((Func<int, bool, bool>)(new StateContainer().RecordRuleMetricValue)).Method;
			private static readonly PropertyInfo _boundValuePropertyInfo = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(((Expression<Func<StateContainer, IBoundValue>>) (sc => sc.BoundValue)).Body)).Member;
			private static readonly PropertyInfo _containerInfoPropertyInfo = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(((Expression<Func<StateContainer, IContainerInfo>>) (sc => sc.ContainerInfo)).Body)).Member;
			private static readonly PropertyInfo _containerInfoInfoIdPropertyInfo = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(((Expression<Func<IContainerInfo, int>>) (ci => ci.InfoId)).Body)).Member;
			private static readonly PropertyInfo _createdByScopeIdPropertyInfo = (PropertyInfo) ((MemberExpression) TypeUtils.UnwrapConversionExpression(((Expression<Func<StateContainer, Guid>>) (sc => sc.CreateByScopeId)).Body)).Member;
			

			public static Expression GetElement(Expression container, Expression valueInfo)
			{
				return ExpressionFactory.Call(container, _getGetElementMethodInfo, valueInfo);
			}

			public static Expression GetElement(Expression container, int ordinal)
			{
				return ExpressionFactory.Call(container, _getGetElementByOrdinalMethodInfo, Expression.Constant(ordinal));
			}

			public static Expression GetElementByIInfo(Expression container, Expression info)
			{
				return ExpressionFactory.Call(container, _getGetElementByIInfoMethoInfo, info);
			}

			public static Expression GetRootElement(Expression container)
			{
				return ExpressionFactory.Call(container, _getRootElementMethodInfo);
			}

			public static Expression NullAllFieldValues(FunctionCompileContext compileContext, Expression container)
			{
				return ExpressionFactory.Call(container, _getNullAllFieldValuesMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression ReadXml(FunctionCompileContext compileContext, Expression container, Expression xml, EntityOrigin origin)
			{
				return ExpressionFactory.Call(container, _getReadXmlMethodInfo, xml, Expression.Constant(origin), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression CreateChildContainer(FunctionCompileContext compileContext, Expression container, IValueInfo info, Expression boundValue)
			{
				// The value info enters the compiled code as a registered constant instead of an
				// embedded object.
				return ExpressionFactory.Call(container, _getCreateChildContainerMethodInfo, compileContext.RegisterConstant(info), boundValue, compileContext.ScopeExpr, compileContext.FrameIdExpr);
			}

			public static Expression EnsureRemoveFromState(FunctionCompileContext compileContext, Expression container)
			{
				// Passes false for isSessionEnd, so the full removal of nested contexts and ring
				// entries runs.
				return ExpressionFactory.Call(container, _getEnsureRemoveFromState, compileContext.ScopeExpr, compileContext.FrameIdExpr, Function.FalseExpression);
			}

			public static Expression GetOrCreateChildContainer(FunctionCompileContext compileContext, IValueInfo fieldInfo, Expression boundValue)
			{
				// The compile context's current container is the target, and existing children are
				// never reinitialized here.
				return ExpressionFactory.Call(compileContext.ContextExpr, _getGetOrCreateChildContainer, compileContext.RegisterConstant(fieldInfo), boundValue, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr, Expression.Constant(false));
			}

			public static Expression GetElementId(Expression container)
			{
				return ExpressionFactory.Call(container, _getElementIdMethodInfo);
			}

			public static Expression BoundValue(Expression container)
			{
				return ExpressionFactory.Property(container, _boundValuePropertyInfo);
			}

			public static Expression ContainerInfo(Expression container)
			{
				// The cast lets callers pass an expression typed as an interface.
				return ExpressionFactory.Property(Expression.Convert(container, typeof(StateContainer)), _containerInfoPropertyInfo);
			}

			public static Expression ContainerInfoInfoId(Expression containerInfo)
			{
				return ExpressionFactory.Property(containerInfo, _containerInfoInfoIdPropertyInfo);
			}

			public static Expression GetXml(FunctionCompileContext compileContext, Expression container, bool formatted, bool omitXmlDeclaration)
			{
				// The outer element name is left at its default of null.
				return Expression.Call(container, _getXmlMethodInfo, Expression.Constant(formatted), Expression.Constant(omitXmlDeclaration),
					Expression.Default(typeof(XmlQualifiedName)), compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr);
			}

			public static Expression GetJson(FunctionCompileContext compileContext, Expression container)
			{
				// A default, null selector means every field is written.
				return Expression.Call(container, _getJsonMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr, compileContext.ValueStackExpr, Expression.Default(typeof(Predicate<IFieldInfo, int>)));
			}

			public static Expression GetInnerXml(FunctionCompileContext compileContext, Expression container)
			{
				return Expression.Call(container, _getInnerXmlMethodInfo, compileContext.ScopeExpr, compileContext.FrameIdExpr,
					compileContext.ValueStackExpr);
			}

			public static Expression CreatedByScopeId(Expression container)
			{
				return ExpressionFactory.Property(container, _createdByScopeIdPropertyInfo);
			}

			public static Expression RecordRuleMetricValue(Expression container, Expression ruleElementOrdinal, Expression value)
			{
				// The arguments are converted to int and bool so they match the method's
				// parameters.
				return ExpressionFactory.Call(container, _recordRuleMetricValue, ruleElementOrdinal.EnsureCastToInt32(), value.EnsureCastToBool());
			}
		}

		#endregion

		/// <summary>
		/// Returns the backing array itself, null slots for elements never created included.
		/// </summary>
		public IEnumerable<IStateElement> Debug_GetElementReferences()
		{
			return _childElements;
		}
	}
}
