/*
 * Reads recorded trace events in steps: first all events or a filtered set (by pattern or by
 * source def id), then the attributes and evaluations of one event, then the detail of one
 * evaluation.
 */
using System;
using IxbeLix.Runtime.Tracing.Events;

namespace IxbeLix.Runtime.Tracing
{
    public interface ITraceEventReader
    {
        int EventCount { get; }
        ITraceEventCollection GetAllEvents();
        ITraceEventCollection GetFilteredEvents(string filterPattern);
        ITraceEventCollection GetFilteredEvents(Guid sourceDefId);
        TraceEventAttribute[] GetAttributes(TraceEvent traceEvent);
        TraceEventEvaluation[] GetEvaluations(TraceEvent traceEvent);
        TraceEventEvaluationDetail GetEvaluationDetail(TraceEventEvaluation evaluation);
    }
}
