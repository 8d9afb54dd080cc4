/*
 * Declares reads of trace events: all of them, those matching a text pattern, or those for a
 * source definition GUID.
 */
using System;
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Events;

namespace IxbeLix.Runtime.Tracing.Readers
{
	interface ITraceEventNavigator
	{
		IEnumerable<TraceEvent> GetUnfilteredEvents();
		/// <summary>
		/// Each overload taking startIndex and length narrows its read to a range of events.
		/// </summary>
		IEnumerable<TraceEvent> GetUnfilteredEvents(int startIndex, int length);
		IEnumerable<TraceEvent> GetFilteredEvents(string filterPattern);
		IEnumerable<TraceEvent> GetFilteredEvents(string filterPattern, int startIndex, int length);
		IEnumerable<TraceEvent> GetFilteredEvents(Guid sourceDefId);
		IEnumerable<TraceEvent> GetFilteredEvents(Guid sourceDefId, int startIndex, int length);
	}
}
