/*
 * Implements IExecutionTraceConsumer with no effect: every trace method has an empty body, and
 * both frame-id members return -1. Because GetNextFrameId never advances, callers that allocate
 * frame ids through it, such as FrameIdMapper, receive -1 for every request. All frames then share
 * one id, so no parent-child structure can be told apart from the ids alone.
 */
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Common.Instrumentation;
using System;
using System.Threading;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	internal sealed class NullExecutionTraceConsumer : IExecutionTraceConsumer
	{
		/// <summary>
		/// Always -1, whatever trace calls came before, since this class keeps no state.
		/// </summary>
		public long CurrentFrameId => -1;

		/// <summary>
		/// Returns the same -1 on every call rather than counting up, so ids are never unique. Code
		/// that compares or stores frame ids cannot depend on distinct values while this consumer
		/// is in use.
		/// </summary>
		public long GetNextFrameId() => -1;

		/// <summary>
		/// Start and End pairs like this one can arrive in any order and any number. Unmatched or
		/// nested calls have no effect, because nothing is tracked.
		/// </summary>
		public void TraceAggregrateMemberStart(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, InstrumentationPayloadNames argumentName, long parentFrameId, long frameId) {}
		public void TraceAggregrateMemberEnd(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, object result, long parentFrameId, long frameId) {}
		public void Trace_CollectionMemberAdded(StateCollection collection, int memberIndex, long parentFrameId, long frameId) {}
		public void Trace_CollectionMemberRemoved(StateCollection collection, int memberIndex, long parentFrameId, long frameId) {}
		public void TraceDecisionTableRowStart(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableRowInfo rowInfo, long parentFrameId, long frameId) {}
		public void TraceDecisionTableRowEnd(bool result, long frameId) {}
		public void TraceDecisionTableSetValueAction(StateContainer container, IDecisionTableActionInfo actionInfo, bool includeValue, object value, long parentFrameId, long actionFrameId, long valueFrameId, long valueFunctionFrameId) {}
		public void Trace_EngineSession_End(DateTime timestamp, long frameId) {}
		/// <summary>
		/// The cancellation token is ignored, so cancelling it changes nothing here.
		/// </summary>
		public void Trace_EngineSession_Start(DateTime timestamp, long parentFrameId, long frameId, CancellationToken cancelToken) {}
		/// <summary>
		/// Errors passed here are discarded; they are neither rethrown nor recorded.
		/// </summary>
		public void TraceError(Exception sourceEx, long parentFrameId) {}
		public void TraceExclusiveRuleConditionEvalEnd(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, bool result, long parentFrameId, long frameId) {}
		public void TraceExclusiveRuleConditionEvalStart(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, long parentFrameId, long frameId) {}
		public void Trace_ExecuteCollectionMemberStart(DateTime timestamp, IStateElement collectionElement, StateContainer member, int memberIndex, long parentFrameId, long frameId) {}
		public void TraceExecuteElement(IExecutableInfo executableInfo, StateContainer container, long parentFrameId, long frameId) {}
		public void TraceFunctionEvalStart(StateContainer container, IEvalInfo evalInfo, string functionName, long parentFrameId, long frameId) {}
		public void TraceFunctionEvalEnd(object result, long frameId) {}
		public void TraceNamedFunctionArgumentEnd(object result, long frameId) {}
		public void TraceNamedFunctionArgumentStart(StateContainer container, IInfo info, LogicInfoArgument argumentName, long parentFrameId, long frameId) {}
		public void TraceOrdinalFunctionArgumentEnd(object result, long frameId) {}
		public void TraceOrdinalFunctionArgumentStart(StateContainer container, IInfo info, int index, long parentFrameId, long frameId) {}
		public void Trace_ProcessAgenda_Start(DateTime timestamp, long parentFrameId, long frameId) {}
		public void TraceValueRead(IStateElement source, object value, long parentFrameId) {}
		public void TraceValueWrite(IStateElement source, object value, bool valueChanged, long parentFrameId) {}
		/// <summary>
		/// There is nothing to flush when events complete, since no event was buffered.
		/// </summary>
		public void OnEventsComplete() {}
	}
}
