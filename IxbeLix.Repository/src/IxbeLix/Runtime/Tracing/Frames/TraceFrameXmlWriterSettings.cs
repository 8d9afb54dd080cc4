/*
 * Wraps an XmlWriterSettings together with four include flags: timestamp, frame id, source
 * definition id and state id. The parameterless constructor indents and turns on only the state
 * id. The five-flag constructor builds new XmlWriterSettings with the given indent. The flags are
 * fixed after construction, but the wrapped settings object stays mutable.
 */
using System;
using System.Xml;

namespace IxbeLix.Runtime.Tracing.Frames
{
    public sealed class TraceFrameXmlWriterSettings
    {
        public static readonly Version IxbeLixTraceFrameXmlVersion = new Version(4, 0);

        public TraceFrameXmlWriterSettings() :
            this(new XmlWriterSettings(), false, false, false, true)
        {
            XmlWriterSettings.Indent = true;
        }

        public TraceFrameXmlWriterSettings(bool indent,
            bool includeTimestamp, bool includeFrameId, bool includeSourceDefId, bool includeStateId) :
            this(new XmlWriterSettings(), includeTimestamp, includeFrameId, includeSourceDefId, includeStateId)
        {
            XmlWriterSettings.Indent = indent;
        }

        /// <summary>
        /// Stores the caller's XmlWriterSettings reference without copying it, so later changes the
        /// caller makes to that object are seen here.
        /// </summary>
        public TraceFrameXmlWriterSettings(XmlWriterSettings xmlWriterSettings,
            bool includeTimestamp,
            bool includeFrameId,
            bool includeSourceDefId,
            bool includeStateId)
        {
            XmlWriterSettings = xmlWriterSettings;
            IncludeTimestamp = includeTimestamp;
            IncludeFrameId = includeFrameId;
            IncludeSourceDefId = includeSourceDefId;
            IncludeStateId = includeStateId;
        }

        public XmlWriterSettings XmlWriterSettings { get; private set; }

        public Boolean IncludeTimestamp { get; private set; }

        public Boolean IncludeFrameId { get; private set; }

        public Boolean IncludeSourceDefId { get; private set; }

        public Boolean IncludeStateId { get; private set; }
    }

}
