/*
 * Declares the trace sink the rule engine calls while it executes, on top of the completion
 * callback it inherits. Every traced step names a parent frame id, so steps nest into a tree of
 * frames, and most also carry their own frame id. Paired Start and End calls meet on the same
 * frame id. Several End calls take nothing else to find their frame, so the caller must reuse the
 * id it gave the Start call.
 */
using System;
using System.Threading;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.State;
using IxbeLix.Runtime.Engine.State.Elements;
using IxbeLix.Common.Instrumentation;

namespace IxbeLix.Runtime.Engine.Instrumentation
{
	/// <summary>
	/// Interface for processing instrumentation produced by the <see cref="RuleEngine"/> as it executes.
	/// </summary>
	internal interface IExecutionTraceConsumer : IInstrumentationConsumer
	{
		long CurrentFrameId { get; }
		/// <summary>
		/// Issues a new frame id for a step about to be traced.
		/// </summary>
		long GetNextFrameId();

		void TraceAggregrateMemberStart(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, InstrumentationPayloadNames argumentName, long parentFrameId, long frameId);
		/// <summary>
		/// Reports the member's result; its ids must match the Start call.
		/// </summary>
		void TraceAggregrateMemberEnd(IStateElement source, CollectionMemberContainer<StateContainer> memberContainer, object result, long parentFrameId, long frameId);

		void Trace_CollectionMemberAdded(StateCollection collection, int memberIndex, long parentFrameId, long frameId);
		void Trace_CollectionMemberRemoved(StateCollection collection, int memberIndex, long parentFrameId, long frameId);

		void TraceDecisionTableRowStart(StateContainer container, IDecisionTableInfo decisionTableInfo, IDecisionTableRowInfo rowInfo, long parentFrameId, long frameId);
		void TraceDecisionTableRowEnd(bool result, long frameId);

		/// <summary>
		/// Takes separate frame ids for the action, its value and that value's function;
		/// includeValue flags whether value is supplied.
		/// </summary>
		void TraceDecisionTableSetValueAction(StateContainer container, IDecisionTableActionInfo actionInfo, bool includeValue, object value, long parentFrameId, long actionFrameId, long valueFrameId, long valueFunctionFrameId);
		void Trace_EngineSession_End(DateTime timestamp, long frameId);
		void Trace_EngineSession_Start(DateTime timestamp, long parentFrameId, long frameId, CancellationToken cancelToken);
		
		/// <summary>
		/// Reports an exception under its parent frame, without a frame of its own.
		/// </summary>
		void TraceError(Exception sourceEx, long parentFrameId);
		void TraceExclusiveRuleConditionEvalStart(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, long parentFrameId, long frameId);
		void TraceExclusiveRuleConditionEvalEnd(StateContainer container, IExclusiveRuleConditionInfo conditionInfo, bool result, long parentFrameId, long frameId);
		void Trace_ExecuteCollectionMemberStart(DateTime timestamp, IStateElement collectionElement, StateContainer member, int memberIndex, long parentFrameId, long frameId);

		void TraceExecuteElement(IExecutableInfo executableInfo, StateContainer container, long parentFrameId, long frameId);
		void TraceFunctionEvalStart(StateContainer container, IEvalInfo evalInfo, string functionName, long parentFrameId, long frameId);
		void TraceFunctionEvalEnd(object result, long frameId);

		void TraceNamedFunctionArgumentEnd(object result, long frameId);
		void TraceNamedFunctionArgumentStart(StateContainer container, IInfo info, LogicInfoArgument argumentName, long parentFrameId, long frameId);
		void TraceOrdinalFunctionArgumentEnd(object result, long frameId);
		void TraceOrdinalFunctionArgumentStart(StateContainer container, IInfo info, int index, long parentFrameId, long frameId);

		void Trace_ProcessAgenda_Start(DateTime timestamp, long parentFrameId, long frameId);

		/// <summary>
		/// Reads and writes attach to the parent frame only; valueChanged reports whether the write
		/// altered the value.
		/// </summary>
		void TraceValueRead(IStateElement source, object value, long parentFrameId);
		void TraceValueWrite(IStateElement source, object value, bool valueChanged, long parentFrameId);
	}
}
