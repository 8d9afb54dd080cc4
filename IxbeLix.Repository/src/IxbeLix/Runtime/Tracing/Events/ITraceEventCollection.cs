/*
 * Describes a sequence of trace events that can be enumerated, paged by start index and length,
 * and exported as XML or tab-delimited text to a string, a writer or a file path.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace IxbeLix.Runtime.Tracing.Events
{
    public interface ITraceEventCollection : IEnumerable<TraceEvent>
    {
        int EventCount { get; }
        IEnumerable<TraceEvent> GetEventPage(int startEvent, int length);
        string GetXml(TraceEventXmlWriterSettings settings);
        string GetXml();
        void WriteXml(XmlWriter writer, TraceEventXmlWriterSettings settings);
        void WriteXml(string path, TraceEventXmlWriterSettings settings);
        void WriteXml(string path);
        void WriteTabDelimited(TextWriter writer);
        void WriteTabDelimited(string path);
    }

    /// <summary>
    /// This is the internal write side: events, their attributes and their evaluations each arrive
    /// through a separate Add call.
    /// </summary>
    internal interface ITraceEventWriter
    {
        void AddEvent(TraceEvent traceEvent);
        void AddAttribute(TraceEventAttribute attribute);
        void AddEvaluation(TraceEventEvaluation evaluation);
    }
}
