/*
 * Like the trace evaluation contract, but it takes no TraceEvent argument and adds a Guid for a
 * legacy decision table definition.
 */
using System;
using IxbeLix.Runtime.Tracing.Frames;
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Events;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITraceEventInfo : IInfo
    {

      IEnumerable<TraceEventFrameSet> GenerateTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver, Guid languageRuleDefId, Guid legacyDecisionTableDefId);
    }
}
#pragma warning restore 1591
