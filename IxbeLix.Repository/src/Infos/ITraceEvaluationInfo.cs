using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  /// <summary>
  /// An info that expands a trace event into frame sets under a parent event id, resolving infos
  /// through the resolver for the given rule definition Guid.
  /// </summary>
  internal interface ITraceEvaluationInfo : IInfo
  {
    IEnumerable<TraceEventFrameSet> GenerateTraceEvaluation(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, TraceEvent traceEvent,
        Guid languageRuleDefId);
  }
}
#pragma warning restore 1591
