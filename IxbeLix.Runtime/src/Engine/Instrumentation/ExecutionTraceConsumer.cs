using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Instrumentation.Tracing;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Runtime.Tracing;
using IxbeLix.Runtime.Tracing.Writers;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	/// <summary>
	/// Consumes engine trace events and writes those events to a <see cref="BufferedTraceWriter"/> instance.
	/// </summary>
	internal sealed partial class ExecutionTraceConsumer : IExecutionTraceConsumer
	{
		/// <summary>
		/// Marks the root frame id as unset between sessions. Real ids never take this value
		/// because they start at 1.
		/// </summary>
		internal const long IdleFrameId = -1;

		private readonly IHighResolutionTimer _timer;

		private readonly IRuleApplicationInfo _ruleAppInfo;
		private readonly bool _includeSuperfluousFrames;
		private readonly Guid _sessionId;
		private readonly ManualResetEvent _instrumentationCompleteEvent;

		// The value changes over the course of the session. Various threads may not agree on what the current frame is, though, because some threads are waiting for child threads to complete
		private long _requestRootFrameId;

		// Initialized in the constructor
		private readonly bool _explicitRequestForGetValue;
		private readonly InMemoryInfoResolver _resolver;

		private ITraceWriter _writer;
		private long _currentFrameId;

		/// <summary>
		/// Creates a new instance of the <see cref="ExecutionTraceConsumer"/> class.
		/// </summary>
		/// <param name="timer">Timer object used for collecting non-deterministic performance </param>
		/// <param name="sessionState">The state of the engine</param>
		/// <param name="clientSessionId">Guid identifying the session used to record tracing data</param>
		/// <param name="ruleAppInfo">Rule application info</param>
		/// <param name="explicitRequestForGetValue">Flag indicating if client explicitly requested trace output for GetValue calls</param>
		/// <param name="includeSuperfluousEvents">Flag indicating whether or not to include superfluous events in the trace</param>
		public ExecutionTraceConsumer(IHighResolutionTimer timer, SessionState sessionState, Guid clientSessionId, IRuleApplicationInfo ruleAppInfo, bool explicitRequestForGetValue, bool includeSuperfluousEvents)
			: this()
		{
			// The idle marker means no session is being traced. Trace_EngineSession_Start opens a
			// trace only while this value holds.
			this._requestRootFrameId = IdleFrameId;

			this._timer = timer;
			// The consumer starts with the null writer, so events before a session start write
			// nothing. Trace_EngineSession_Start checks for this type to decide whether to create
			// the real writer.
			this._writer = NullTraceWriter.Instance;
			this._ruleAppInfo = ruleAppInfo;
			this._explicitRequestForGetValue = explicitRequestForGetValue;
			this._includeSuperfluousFrames = includeSuperfluousEvents;
			this._instrumentationCompleteEvent = new ManualResetEvent(false);
			this._sessionId = clientSessionId;
			this._resolver = new InMemoryInfoResolver(_ruleAppInfo, sessionState);
		}

		private ExecutionTraceConsumer()
		{
		}

		/// <summary>
		/// Disposes of the resources held by this instance.
		/// </summary>
		public void Dispose()
		{
			_writer?.Dispose();
			// Swapping in the null writer after disposal means any trace call that arrives later
			// is discarded rather than reaching a disposed writer.
			Interlocked.Exchange(ref _writer, NullTraceWriter.Instance);

			// Setting the event releases a thread blocked in GetExecutionTrace even when
			// OnEventsComplete never arrives.
			_instrumentationCompleteEvent.Set();
		}

		/// <summary>
		/// Emitted at the beginning, end and after each iteration of a provided when building the trace.
		/// This allows the engine client to provide a progress indicator on the fetch operation.
		/// </summary>
		public event ProgressUpdateEventHandler ProgressUpdated;

		/// <summary>
		/// Gets the identifier of the most recent frame created.
		/// </summary>
		public long CurrentFrameId => _currentFrameId;

		/// <summary>
		/// Gets the number of frames in the trace.
		/// </summary>
		public int FrameCount => _writer.FrameCount;

		/// <summary>
		/// Gets the next frame identifier.
		/// </summary>
		/// <returns>The next frame identifier.</returns>
		public long GetNextFrameId()
		{
			// Interlocked gives every thread a distinct id. The counter starts at 0, so the first
			// id handed out is 1, and no id ever equals IdleFrameId.
			return Interlocked.Increment(ref _currentFrameId);
		}

		/// <summary>
		/// Gets the execution trace object.
		/// </summary>
		/// <returns>The execution trace object.</returns>
		public IExecutionTrace GetExecutionTrace()
		{
			// This blocks until OnEventsComplete or Dispose sets the event. The ManualResetEvent
			// stays set, so later fetches return without waiting.
			_instrumentationCompleteEvent.WaitOne();

			// Forward the writer's progress notification to our subscribers
			_writer.ProgressUpdated += ProgressUpdated;
			// The handler is attached before the try block and removed in finally, so repeated
			// fetches never stack subscriptions, even when creating the trace throws.
			try
			{
				return _writer.CreateExecutionTrace();
			}
			finally
			{
				_writer.ProgressUpdated -= ProgressUpdated;
			}
		}

		void IInstrumentationConsumer.OnEventsComplete()
		{
			_instrumentationCompleteEvent.Set();
		}

		/// <summary>
		/// Traces the start of an execution session.
		/// </summary>
		/// <param name="timestamp">The timestamp.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		/// <param name="cancelToken">Event for if execution has been cancelled</param>
		public void Trace_EngineSession_Start(DateTime timestamp, long parentFrameId, long frameId, CancellationToken cancelToken)
		{
			// While a root frame is active, a further session start is ignored, so only the
			// outermost start opens the trace and its root frame.
			if (_requestRootFrameId != IdleFrameId)
			{
				// We're already tracing, so don't do anything
				return;
			}

			// Make sure we constructed a writer if necessary
			if (_writer is NullTraceWriter)
			{
				var innerWriter = new SqliteTraceWriter();

				// Buffer it - note that we don't dispose the innerWriter because the BufferedTraceWriter will dispose it for us
				// Allow up to 5,000,000 frames
				Interlocked.Exchange(ref _writer, new BufferedTraceWriter(innerWriter, BufferedTraceWriter.MAX_RULE_TRACING_BUFFER_SIZE_DEFAULT));
			}

			// The root id must be set before BeginFrame, because the session frame and its
			// RuleApplicationId aspect are written under this id.
			_requestRootFrameId = frameId;
			_writer.BeginTrace(timestamp, _resolver, _sessionId, _includeSuperfluousFrames, cancelToken);
			_writer.BeginFrame(timestamp, InstrumentationType.Session, _requestRootFrameId, parentFrameId, Guid.Empty, 0);
			_writer.RecordAspect(timestamp, _requestRootFrameId, InstrumentationPayloadNames.RuleApplicationId.ToString(), _ruleAppInfo.InfoId.ToString(), TraceDataType.String);
		}

		/// <summary>
		/// Traces the end of an execution session.
		/// </summary>
		/// <param name="timestamp">The timestamp.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void Trace_EngineSession_End(DateTime timestamp, long frameId)
		{
			_writer.EndFrame(timestamp, InstrumentationType.Session, _requestRootFrameId, frameId);
			_writer.EndTrace(timestamp);

			// Returning to idle lets the next session start open a new trace on the same writer.
			_requestRootFrameId = IdleFrameId;
		}

		/// <summary>
		/// Traces the start of a process agenda operation.
		/// </summary>
		/// <param name="timestamp">The timestamp.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void Trace_ProcessAgenda_Start(DateTime timestamp, long parentFrameId, long frameId)
		{
			_writer.BeginFrame(timestamp, InstrumentationType.AgendaCycle, frameId, parentFrameId, Guid.Empty, 0);
		}

		/// <summary>
		/// Traces the execution of a rule.
		/// </summary>
		/// <param name="executableInfo">Info identifying the rule or rule set being executed.</param>
		/// <param name="container">The container being operated on.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceExecuteElement(IExecutableInfo executableInfo, StateContainer container, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;
			//since the tracing events may be written to the trace in a different order then they occur on the execution thread
			// we need to write the type load sequence with all events so that we can register
			_resolver.CacheStateContainerInfo(container.ContainerId, container.ContainerInfo, container.TypeLoadSequence);
			_writer.BeginFrame(now, InstrumentationType.ExecutableElement, frameId, parentFrameId, container.ContainerId, executableInfo.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), executableInfo.Name, TraceDataType.String);
		}

		/// <summary>
		/// Trace an exceptinon that was thrown.  Caught execeptions can be displayed in the trace tree for debugging purposes.
		/// </summary>
		/// <param name="sourceEx">The exception to trace.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		public void TraceError(Exception sourceEx, long parentFrameId)
		{
			var now = _timer.UtcNow;

			// Only EngineException is recorded. Any other exception type returns here without
			// writing a frame.
			if (!(sourceEx is EngineException enginEx))
			{
				return;
			}
			
			//If enginEx = null then we have a Runtime SystemException type and we currently do not trace those
			var lastLogicalStackInfo = enginEx.LogicalStack.LastOrDefault(frame => this._ruleAppInfo.GetInfoById(frame.InfoId) is ILogicInfo) ??
			                           enginEx.LogicalStack.LastOrDefault(frame => this._ruleAppInfo.GetInfoById(frame.InfoId) is IFieldInfo);

			var executingContainerId = lastLogicalStackInfo == null ? Guid.Empty : lastLogicalStackInfo.ExecutingContainerId;
			var executingInfoId = lastLogicalStackInfo?.ExecutingInfoId ?? 0;
			parentFrameId = lastLogicalStackInfo?.FrameId ?? parentFrameId;

			//need the inner most exception when throwing in the trace
			var baseException = enginEx.GetBaseException();
			
			// The exception gets a fresh frame id and is begun and ended at once, so it is always
			// a leaf in the trace tree.
			var exceptionFrameId = this.GetNextFrameId();
			this._writer.BeginFrame(now, InstrumentationType.VertexException, exceptionFrameId, parentFrameId, executingContainerId, executingInfoId);
			this._writer.RecordAspect(now, exceptionFrameId, "Type", baseException.GetType().ToString(), TraceDataType.String);
			this._writer.RecordAspect(now, exceptionFrameId, "Error Message", baseException.Message, TraceDataType.String);
			this._writer.EndFrame(now, InstrumentationType.VertexException, exceptionFrameId, parentFrameId);
		}

		/// <summary>
		/// Traces the start of a collection member processed by a non-aggregate collection operator expression.
		/// </summary>
		/// <param name="timestamp">The timestamp.</param>
		/// <param name="collectionElement">The collection element.</param>
		/// <param name="member">The member container.</param>
		/// <param name="memberIndex">Zero-based index of the collection member.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void Trace_ExecuteCollectionMemberStart(DateTime timestamp, IStateElement collectionElement, StateContainer member, int memberIndex, long parentFrameId, long frameId)
		{
			// We end up with multiple frames traced for each call within collection operator expressions.
			var container = collectionElement.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);
			// This cast throws InvalidCastException when the element is not a CollectionElement.
			var formattedCollectionMemberPath = ElementIdentifier.FormatCollectionMemberPath(((CollectionElement) collectionElement).GetElementId(), memberIndex);

			_writer.BeginFrame(timestamp, InstrumentationType.ExecutableElement, frameId, parentFrameId, containerId, collectionElement.ElementInfo.InfoId);
			_writer.RecordAspect(timestamp, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), formattedCollectionMemberPath, TraceDataType.String);
			_writer.RecordAspect(timestamp, frameId, InstrumentationPayloadNames.MemberIndex.ToString(), FormatValue(memberIndex, out TraceDataType type), type);
			_writer.RecordAspect(timestamp, frameId, InstrumentationPayloadNames.MemberContainerId.ToString(), FormatValue(member.GetElementId(), out type), type);
		}

		/// <summary>
		/// Traces the read of an element's value.
		/// </summary>
		/// <param name="source">The element being read.</param>
		/// <param name="value">The value returned from the element.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		public void TraceValueRead(IStateElement source, object value, long parentFrameId)
		{
			var now = _timer.UtcNow;
			// An id is taken even when the read is filtered out below, so frame ids in the trace
			// can have gaps.
			long frameId = GetNextFrameId();

			// In the recordings from UX, we seem to only be interested in parameter values, so there's no need to trace anything except those
			if (!_explicitRequestForGetValue && !(source.ElementInfo is RuleSetParameterInfo))
			{
				return;
			}

			var container = source.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.ValueRead, frameId, parentFrameId, source.ContainerId, source.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.Value.ToString(), FormatValue(value, out TraceDataType type), type);
			// We don't need the element id - that's always the same as the value node's id in the trace tree
			_writer.EndFrame(now, InstrumentationType.ValueRead, frameId, parentFrameId);
		}

		/// <summary>
		/// Traces a value write operation.
		/// </summary>
		/// <param name="source">The element being written.</param>
		/// <param name="value">The new value assigned to the element.</param>
		/// <param name="valueChanged">Was the value assigned to the element different than the previous value?</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		public void TraceValueWrite(IStateElement source, object value, bool valueChanged, long parentFrameId)
		{
			var now = _timer.UtcNow;
			long frameId = GetNextFrameId();

			var container = source.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			string elementId = source.GetElementId();
			_writer.BeginFrame(now, InstrumentationType.ValueWrite, frameId, parentFrameId, source.ContainerId, source.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.Value.ToString(), FormatValue(value, out TraceDataType type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ValueChanged.ToString(), FormatValue(valueChanged, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ElementId.ToString(), elementId, TraceDataType.Identifier);
			_writer.EndFrame(now, InstrumentationType.ValueWrite, frameId, parentFrameId);
		}

		/// <summary>
		/// Traces the add action of a collection element.
		/// </summary>
		/// <param name="collection">The collection being modified.</param>
		/// <param name="memberIndex">Zero-based index of the member index being inserted.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void Trace_CollectionMemberAdded(StateCollection collection, int memberIndex, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var collectionElement = collection.GetElement();
			var container = collectionElement.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			string elementPath = ElementIdentifier.FormatCollectionMemberPath(collection.ElementId, memberIndex);
			_writer.BeginFrame(now, InstrumentationType.CollectionMemberAdd, frameId, parentFrameId, collectionElement.ContainerId, collectionElement.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.MemberContainerId.ToString(), FormatValue(elementPath, out TraceDataType type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.CollectionPath.ToString(), FormatValue(collection.ElementId, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.MemberIndex.ToString(), FormatValue(memberIndex, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.Action.ToString(), FormatValue(CollectionChangeType.Added, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.CollectionSize.ToString(), FormatValue(collection.Count, out type), type);
			_writer.EndFrame(now, InstrumentationType.CollectionMemberAdd, frameId, parentFrameId);
		}

		/// <summary>
		/// Traces the remove action of a collection element.
		/// </summary>
		/// <param name="collection">The collection being modified.</param>
		/// <param name="memberIndex">Zero-based index of the member being removed.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void Trace_CollectionMemberRemoved(StateCollection collection, int memberIndex, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var collectionElement = collection.GetElement();
			var container = collectionElement.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			string elementPath = ElementIdentifier.FormatCollectionMemberPath(collection.ElementId, memberIndex);
			// The recorded size is one less than Count at the time of the call, so a Count of 5 is
			// written as 4.
			int collectionSize = collection.Count - 1;
			_writer.BeginFrame(now, InstrumentationType.CollectionMemberRemove, frameId, parentFrameId, collectionElement.ContainerId, collectionElement.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.MemberContainerId.ToString(), FormatValue(elementPath, out TraceDataType type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.CollectionPath.ToString(), FormatValue(collection.ElementId, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.MemberIndex.ToString(), FormatValue(memberIndex, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.Action.ToString(), FormatValue(CollectionChangeType.Removed, out type), type);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.CollectionSize.ToString(), FormatValue(collectionSize, out type), type);
			_writer.EndFrame(now, InstrumentationType.CollectionMemberRemove, frameId, parentFrameId);
		}

		/// <summary>
		/// Traces the beginning of processing of a collection member by an aggregate operator.
		/// </summary>
		/// <param name="source">The collection element container whose child member is being operated on.</param>
		/// <param name="memberContainer">The container of the collection member being operated on.</param>
		/// <param name="argumentName">Name of the aggregrate operator argument.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceAggregrateMemberStart(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, InstrumentationPayloadNames argumentName, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var container = source.Container;
			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.FunctionArgument, frameId, parentFrameId, containerId, source.InfoId);
			// The member index is recorded one-based and written directly as an integer string,
			// not through FormatValue.
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.MemberIndex.ToString(), memberContainer.OneBasedMemberIndex.ToString(), TraceDataType.Integer);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), FormatValue(argumentName, out TraceDataType type), type);
		}

		/// <summary>
		/// Traces the end of processing of a collection member by an aggregate operator.
		/// </summary>
		/// <param name="source">The collection element container whose child member is being operated on.</param>
		/// <param name="memberContainer">The container of the collection member being operated on.</param>
		/// <param name="result">The result of the evaluation of the aggregate operator argument on the collection member.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceAggregrateMemberEnd(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, object result, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			// Adds the result and closes the argument frame opened by TraceAggregrateMemberStart
			// with the same frame id.
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.Result.ToString(), FormatValue(result, out TraceDataType type), type);
			_writer.EndFrame(now, InstrumentationType.FunctionArgument, frameId, parentFrameId);
		}

		/// <summary>
		/// Traces the start of a function evaluation.
		/// </summary>
		/// <param name="container">The container in which the function is being evaluated.</param>
		/// <param name="evalInfo">Metadata about the function being evaluated.</param>
		/// <param name="functionName">The name of the function.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceFunctionEvalStart(StateContainer container, IEvalInfo evalInfo, string functionName, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.FunctionExecution, frameId, parentFrameId, containerId, evalInfo.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), functionName, TraceDataType.String);
		}

		/// <summary>
		/// Traces the end of a function evaluation.
		/// </summary>
		/// <param name="result">The result of evaluating the function.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceFunctionEvalEnd(object result, long frameId)
		{
			// Adds the result aspect to the frame opened by TraceFunctionEvalStart but does not
			// end that frame.
			_writer.RecordAspect(_timer.UtcNow, frameId, InstrumentationPayloadNames.Result.ToString(), FormatValue(result, out TraceDataType type), type);
		}

		/// <summary>
		/// Traces the beginning of evaluation of a named function argument.
		/// </summary>
		/// <param name="container">The container in which the function argument is being evaluated.</param>
		/// <param name="info">Metadata about the function argument being evaluated.</param>
		/// <param name="argumentName">Name of the argument being evaluated.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceNamedFunctionArgumentStart(StateContainer container, IInfo info, LogicInfoArgument argumentName, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.FunctionArgument, frameId, parentFrameId, containerId, info.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), argumentName.GetName(), TraceDataType.String);
		}

		/// <summary>
		/// Traces the end of evaluation of a named function argument.
		/// </summary>
		/// <param name="result">The result of evaluating the function argument.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceNamedFunctionArgumentEnd(object result, long frameId)
		{
			// Adds the result aspect to the open argument frame without ending it.
			_writer.RecordAspect(_timer.UtcNow, frameId, InstrumentationPayloadNames.Result.ToString(), FormatValue(result, out TraceDataType type), type);
		}

		/// <summary>
		/// Traces the beginning of evaluation of an ordinal function argument.
		/// </summary>
		/// <param name="container">The container in which the function argument is being evaluated.</param>
		/// <param name="info">Metadata about the function argument being evaluated.</param>
		/// <param name="index">Zero-based index of the argument being evaluated.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceOrdinalFunctionArgumentStart(StateContainer container, IInfo info, int index, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.FunctionArgument, frameId, parentFrameId, containerId, info.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ArgumentIndex.ToString(), index.ToString(), TraceDataType.Integer);
		}

		/// <summary>
		/// Traces the end of evaluation of an ordinal function argument.
		/// </summary>
		/// <param name="result">The result of evaluating the function argument.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceOrdinalFunctionArgumentEnd(object result, long frameId)
		{
			// Adds the result aspect to the open argument frame without ending it.
			_writer.RecordAspect(_timer.UtcNow, frameId, InstrumentationPayloadNames.Result.ToString(), FormatValue(result, out TraceDataType type), type);
		}

		/// <summary>
		/// Traces the start of evaluation of a rule set exclusive condition.
		/// </summary>
		/// <param name="container">The container on which the condition is being evaluated.</param>
		/// <param name="conditionInfo">Condition metadata.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceExclusiveRuleConditionEvalStart(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			_writer.BeginFrame(now, InstrumentationType.ExclusiveRuleCondition, frameId, parentFrameId, containerId, conditionInfo.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), conditionInfo.Name, TraceDataType.String);
		}

		/// <summary>
		/// Traces the end of evaluation of a rule set exclusive condition.
		/// </summary>
		/// <param name="container">The container on which the condition is being evaluated.</param>
		/// <param name="conditionInfo">Condition metadata.</param>
		/// <param name="result">The result of evaluating the rule set's exclusive condition.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceExclusiveRuleConditionEvalEnd(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, bool result, long parentFrameId, long frameId)
		{
			// Only the result is recorded here. The container, condition info and parent id are
			// accepted to match the start call's shape and are not used.
			_writer.RecordAspect(_timer.UtcNow, frameId, InstrumentationPayloadNames.Result.ToString(), result ? "true" : "false", TraceDataType.Boolean);
		}

		/// <summary>
		/// Traces the start of evaluation of a decision table row.
		/// </summary>
		/// <param name="container">The container on which the decision table row condition is being evaluated.</param>
		/// <param name="decisionTableInfo">Metadata about the decision table containing the row.</param>
		/// <param name="rowInfo">Metadata about the row being evaluated.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceDecisionTableRowStart(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableRowInfo rowInfo, long parentFrameId, long frameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			// Both the action frame and the row frame are left open here for later calls to close.
			_writer.BeginFrame(now, InstrumentationType.ExecutableElement, frameId, parentFrameId, containerId, rowInfo.InfoId);
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.ExecutableName.ToString(), LogicInfoArgument.WhenCondition.ToString(), TraceDataType.String);
			// Row numbers are one-based, following the way that the UX displays rows in decision tables
			_writer.RecordAspect(now, frameId, InstrumentationPayloadNames.DecisionTableRowNumber.ToString(), (rowInfo.RowIndex + 1).ToString(), TraceDataType.Integer);
		}

		/// <summary>
		/// Traces the end of evaluation of a decision table row.
		/// </summary>
		/// <param name="result">The result of evaluating the decision table row condition.</param>
		/// <param name="frameId">The frame identifier.</param>
		public void TraceDecisionTableRowEnd(bool result, long frameId)
		{
			// Records the row result on the frame opened by TraceDecisionTableRowStart without
			// ending it.
			_writer.RecordAspect(_timer.UtcNow, frameId, InstrumentationPayloadNames.Result.ToString(), result ? "true" : "false", TraceDataType.Boolean);
		}

		/// <summary>
		/// Traces the write of a value by a decision table value assignment cell's expression.
		/// </summary>
		/// <param name="container">The container being operated on.</param>
		/// <param name="actionInfo">Action info for the decision table value assignment.</param>
		/// <param name="includeValue">Specifies if the value node should be included in the trace.</param>
		/// <param name="value">The value being assigned to the destination element.</param>
		/// <param name="parentFrameId">The parent frame identifier.</param>
		/// <param name="actionFrameId">The frame identifier for the SetValue resolving to the assignable value.</param>
		/// <param name="valueFrameId">The frame identifier for the value pull from the result on the ResultCombination node.</param>
		/// <param name="valueFunctionFrameId">The frame identifier for the SetValue resolving to the value.</param>
		public void TraceDecisionTableSetValueAction(StateContainer container, IDecisionTableActionInfo actionInfo, bool includeValue, object value, long parentFrameId, long actionFrameId, long valueFrameId, long valueFunctionFrameId)
		{
			var now = _timer.UtcNow;

			var containerId = container.ContainerId;

			_resolver.CacheStateContainerInfo(containerId, container.ContainerInfo, container.TypeLoadSequence);

			// The action frame is left open here for later calls to close.
			_writer.BeginFrame(now, InstrumentationType.ExecutableElement, actionFrameId, parentFrameId, containerId, actionInfo.InfoId);
			_writer.RecordAspect(now, actionFrameId, InstrumentationPayloadNames.ExecutableName.ToString(), actionInfo.Name, TraceDataType.String);

			// When includeValue is true, a value argument frame and a nested function frame are
			// opened under the action frame, so three frames stay open. When it is false, only the
			// action frame stays open.
			if (includeValue)
			{
				_writer.BeginFrame(now, InstrumentationType.FunctionArgument, valueFrameId, actionFrameId, containerId, actionInfo.InfoId);
				_writer.RecordAspect(now, valueFrameId, InstrumentationPayloadNames.ExecutableName.ToString(), InstrumentationPayloadNames.Value.ToString(), TraceDataType.String);
				_writer.RecordAspect(now, valueFrameId, InstrumentationPayloadNames.Result.ToString(), FormatValue(value, out TraceDataType type), type);

				// The nested function frame uses the value-eval info id, not the action's id.
				_writer.BeginFrame(now, InstrumentationType.FunctionExecution, valueFunctionFrameId, valueFrameId, containerId, actionInfo.SetValueActionValueEval.InfoId);
			}
		}

		/// <summary>
		/// Builds expression-tree calls into IExecutionTraceConsumer so compiled rules can report
		/// trace events. The interface MethodInfos are resolved once in the static constructor and
		/// reused for every call built here.
		/// </summary>
		public static class Expressions
		{
			static Expressions()
			{
				// We cache references to the interface methods to allow expressions to invoke the correct methods without hard-coding names for the sake of maintainability

				// ReSharper disable once HeapView.ObjectAllocation - static constructor, so just a one-time allocation
				// ReSharper disable once InconsistentlySynchronizedField
				IExecutionTraceConsumer consumer = new ExecutionTraceConsumer();
				// The method is mapped back to its IExecutionTraceConsumer definition. Compiled
				// calls then dispatch through the interface and work for any consumer passed in,
				// not only this class.
				_getNextFrameIdMethodInfo = new Func<long>(consumer.GetNextFrameId).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceExecuteElementMethodInfo = new Action<IExecutableInfo, StateContainer, long, long>(consumer.TraceExecuteElement).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceFunctionEvalStartMethodInfo = new Action<StateContainer, IEvalInfo, string, long, long>(consumer.TraceFunctionEvalStart).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceFunctionEvalEndMethodInfo = new Action<object, long>(consumer.TraceFunctionEvalEnd).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceNamedFunctionArgumentStartMethodInfo = new Action<StateContainer, IInfo, LogicInfoArgument, long, long>(consumer.TraceNamedFunctionArgumentStart).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceNamedFunctionArgumentEndMethodInfo = new Action<object, long>(consumer.TraceNamedFunctionArgumentEnd).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceOrdinalFunctionArgumentStartMethodInfo = new Action<StateContainer, IInfo, int, long, long>(consumer.TraceOrdinalFunctionArgumentStart).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceOrdinalFunctionArgumentEndMethodInfo = new Action<object, long>(consumer.TraceOrdinalFunctionArgumentEnd).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceExclusiveRuleConditionEvalStartMethodInfo = new Action<StateContainer, IExclusiveRuleConditionInfo, long, long>(consumer.TraceExclusiveRuleConditionEvalStart).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceExclusiveRuleConditionEvalEndMethodInfo = new Action<StateContainer, IExclusiveRuleConditionInfo, bool, long, long>(consumer.TraceExclusiveRuleConditionEvalEnd).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceAggregateStartMethodInfo = new Action<IStateElement, CollectionMemberContainer<StateContainer>, InstrumentationPayloadNames, long, long>(consumer.TraceAggregrateMemberStart).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
				_traceAggregateEndMethodInfo = new Action<IStateElement, CollectionMemberContainer<StateContainer>, object, long, long>(consumer.TraceAggregrateMemberEnd).Method.GetInterfaceDefinition(typeof(IExecutionTraceConsumer));
			}

			private static readonly MethodInfo _getNextFrameIdMethodInfo;
			private static readonly MethodInfo _traceExecuteElementMethodInfo;
			private static readonly MethodInfo _traceFunctionEvalStartMethodInfo;
			private static readonly MethodInfo _traceFunctionEvalEndMethodInfo;
			private static readonly MethodInfo _traceNamedFunctionArgumentStartMethodInfo;
			private static readonly MethodInfo _traceNamedFunctionArgumentEndMethodInfo;
			private static readonly MethodInfo _traceOrdinalFunctionArgumentStartMethodInfo;
			private static readonly MethodInfo _traceOrdinalFunctionArgumentEndMethodInfo;
			private static readonly MethodInfo _traceExclusiveRuleConditionEvalStartMethodInfo;
			private static readonly MethodInfo _traceExclusiveRuleConditionEvalEndMethodInfo;
			private static readonly MethodInfo _traceAggregateStartMethodInfo;
			private static readonly MethodInfo _traceAggregateEndMethodInfo;

			/// <summary>
			/// Returns an expression which will prefill the tracing information
			/// </summary>
			public static Expression GetNextTraceFrameId(Expression traceConsumer)
			{
				// The returned expression yields a fresh frame id each time it is evaluated, not
				// once at compile time.
				return ExpressionFactory.Call(traceConsumer, _getNextFrameIdMethodInfo);
			}

			/// <summary>
			/// Traces the execution of a child rule or rule set.
			/// </summary>
			/// <param name="traceConsumer">The trace consumer.</param>
			/// <param name="executableInfo">Info identifying the rule or rule set being executed.</param>
			/// <param name="container">The container being operated on.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			public static Expression TraceExecuteElement(Expression traceConsumer, Expression executableInfo, Expression container, Expression parentFrameId, Expression frameId)
			{
				return ExpressionFactory.Call(traceConsumer, _traceExecuteElementMethodInfo, executableInfo, container, parentFrameId, frameId);
			}

			/// <summary>
			/// Traces the start of a function evaluation.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="container">The container in which the function is being evaluated.</param>
			/// <param name="evalInfo">Metadata about the function being evaluated.</param>
			/// <param name="functionName">The name of the function.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceFunctionEvalStart(FunctionCompileContext compileContext, Expression container, IEvalInfo evalInfo, string functionName, Expression parentFrameId, Expression frameId)
			{
				// Info objects go through RegisterConstant, while the function name is embedded as
				// a literal constant.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceFunctionEvalStartMethodInfo, container, compileContext.RegisterConstant(evalInfo), Expression.Constant(functionName), parentFrameId, frameId);
			}

			/// <summary>
			/// Traces the end of a function evaluation.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="result">The result of evaluating the function.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceFunctionEvalEnd(FunctionCompileContext compileContext, Expression result, Expression frameId)
			{
				// The trace method takes an object, so value-typed results are converted to object
				// first.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceFunctionEvalEndMethodInfo, BindingUtils.EnsureObjectResult(result), frameId);
			}

			/// <summary>
			/// Traces the beginning of evaluation of a named function argument.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="container">The container in which the function argument is being evaluated.</param>
			/// <param name="info">Metadata about the function argument being evaluated.</param>
			/// <param name="argumentName">Name of the argument being evaluated.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceNamedFunctionArgumentStart(FunctionCompileContext compileContext, Expression container, IInfo info, LogicInfoArgument argumentName, Expression parentFrameId, Expression frameId)
			{
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceNamedFunctionArgumentStartMethodInfo, container, compileContext.RegisterConstant(info), Expression.Constant(argumentName), parentFrameId, frameId);
			}

			/// <summary>
			/// Traces the end of evaluation of a named function argument.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="result">The result of evaluating the function argument.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceNamedFunctionArgumentEnd(FunctionCompileContext compileContext, Expression result, Expression frameId)
			{
				// The trace method takes an object, so the result is converted to object first.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceNamedFunctionArgumentEndMethodInfo, BindingUtils.EnsureObjectResult(result), frameId);
			}

			/// <summary>
			/// Traces the beginning of evaluation of an ordinal function argument.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="container">The container in which the function argument is being evaluated.</param>
			/// <param name="info">Metadata about the function argument being evaluated.</param>
			/// <param name="argumentIndex">Zero-based index of the argument being evaluated.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceOrdinalFunctionArgumentStart(FunctionCompileContext compileContext, Expression container, IInfo info, int argumentIndex, Expression parentFrameId, Expression frameId)
			{
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceOrdinalFunctionArgumentStartMethodInfo, container, compileContext.RegisterConstant(info), Expression.Constant(argumentIndex), parentFrameId, frameId);
			}

			/// <summary>
			/// Traces the end of evaluation of an ordinal function argument.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="result">The result of evaluating the function argument.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceOrdinalFunctionArgumentEnd(FunctionCompileContext compileContext, Expression result, Expression frameId)
			{
				// The trace method takes an object, so the result is converted to object first.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceOrdinalFunctionArgumentEndMethodInfo, BindingUtils.EnsureObjectResult(result), frameId);
			}

			/// <summary>
			/// Traces the start of evaluation of a rule set exclusive condition.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="container">The container on which the condition is being evaluated.</param>
			/// <param name="conditionInfo">Condition metadata.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <param name="innerFrameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceExclusiveRuleConditionEvalStart(FunctionCompileContext compileContext, Expression container, IExclusiveRuleConditionInfo conditionInfo, Expression frameId, Expression innerFrameId)
			{
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceExclusiveRuleConditionEvalStartMethodInfo, container, compileContext.RegisterConstant(conditionInfo), frameId, innerFrameId);
			}

			/// <summary>
			/// Traces the end of evaluation of a rule set exclusive condition.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="container">The container on which the condition is being evaluated.</param>
			/// <param name="conditionInfo">Condition metadata.</param>
			/// <param name="result">The result of evaluating the rule set's exclusive condition.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <param name="innerFrameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceExclusiveRuleConditionEvalEnd(FunctionCompileContext compileContext, Expression container, IExclusiveRuleConditionInfo conditionInfo, Expression result, Expression frameId, Expression innerFrameId)
			{
				// The result expression must be typed as bool to match the interface method.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceExclusiveRuleConditionEvalEndMethodInfo, container, compileContext.RegisterConstant(conditionInfo), result, frameId, innerFrameId);
			}

			/// <summary>
			/// Traces the beginning of processing of a collection member by an aggregate operator.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="element">The collection element container whose child member is being operated on.</param>
			/// <param name="member">The container of the collection member being operated on.</param>
			/// <param name="argumentName">Name of the aggregrate operator argument.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceAggregateMemberStart(FunctionCompileContext compileContext, Expression element, Expression member, InstrumentationPayloadNames argumentName, Expression parentFrameId, Expression frameId)
			{
				// The argument name enum is embedded as a constant. The element and member
				// expressions are passed through unchanged.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceAggregateStartMethodInfo, element, member, Expression.Constant(argumentName), parentFrameId, frameId);
			}

			/// <summary>
			/// Traces the end of processing of a collection member by an aggregate operator.
			/// </summary>
			/// <param name="compileContext">The context of the function being compiled.</param>
			/// <param name="element">The collection element container whose child member is being operated on.</param>
			/// <param name="member">The container of the collection member being operated on.</param>
			/// <param name="result">The result of the evaluation of the aggregate operator argument on the collection member.</param>
			/// <param name="parentFrameId">The parent frame identifier.</param>
			/// <param name="frameId">The frame identifier.</param>
			/// <returns>An expression that will call the trace handler and allow the calling expression to proceed.</returns>
			public static Expression TraceAggregateMemberEnd(FunctionCompileContext compileContext, Expression element, Expression member, Expression result, Expression parentFrameId, Expression frameId)
			{
				// The result is passed without conversion, so the expression must already be typed
				// as object to match the interface signature.
				return ExpressionFactory.Call(compileContext.TraceConsumer, _traceAggregateEndMethodInfo, element, member, result, parentFrameId, frameId);
			}
		}
	}
}
