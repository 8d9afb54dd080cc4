/*
 * Serializable trace event records. Each event copies its frame id and timestamp from a root trace
 * frame, and keeps lists of name/value attributes and evaluations that are created lazily. Both
 * lists stay null until their first Add call, so HasAttributes only says whether any attribute was
 * ever added. The lists carry no DataMember attribute. AttributeCount and EvaluationCount are
 * separate settable members that the Add methods never update. An evaluation either computes its
 * detail from a frame through EvalInfo or takes a detail that was built earlier.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Tracing.Events
{
    [DataContract(Namespace = "http://www.rulevendor.example/XmlSchema/Schema")]
    public sealed class TraceEvent
    {
        private List<TraceEventAttribute> _attributes;
        private List<TraceEventEvaluation> _evaluations;

        /// <summary>
        /// Reads FrameId and Timestamp from rootFrame directly, so rootFrame must be non-null.
        /// EventId, DisplayName, SourceDefId, StateIdentifier, Context and NestedEventId keep their
        /// defaults until set through the internal setters.
        /// </summary>
        internal TraceEvent(int parentEventId, ITraceFrame rootFrame, TraceActivityType activityType, Boolean valueChanged, String result)
        {
            ParentEventId = parentEventId;
            EventFrameId = rootFrame.FrameId;
            Timestamp = rootFrame.Timestamp;
            ActivityType = activityType;
            ValueChanged = valueChanged;
            Result = result;
        }

        /// <summary>
        /// Leaves every property at its default for callers that fill the event through the
        /// internal setters.
        /// </summary>
        internal TraceEvent()
        { }

        /// <summary>
        /// Each call appends, so adding the same name twice keeps both entries. The two-argument
        /// attribute constructor leaves the attribute's EventId at 0.
        /// </summary>
        internal void AddAttribute(String name, String value)
        {
            if (_attributes == null)
            {
                _attributes = new List<TraceEventAttribute>();
            }

            _attributes.Add(new TraceEventAttribute(name, value));
        }

        /// <summary>
        /// Returns null rather than an empty list when nothing was added.
        /// </summary>
        internal List<TraceEventAttribute> Attributes { get { return _attributes; } }

        internal bool HasAttributes { get { return _attributes != null; } }

        /// <summary>
        /// The evaluation's detail is computed right here from rootFrame and resolver, so both must
        /// be usable at the time of the call.
        /// </summary>
        internal void AddEvaluation(String displayName, ITraceFrame rootFrame, IInfoResolver resolver)
        {
            if (_evaluations == null)
            {
                _evaluations = new List<TraceEventEvaluation>();
            }

            _evaluations.Add(new TraceEventEvaluation(rootFrame, displayName, resolver));
        }

        /// <summary>
        /// Null when no evaluation was ever added.
        /// </summary>
        internal List<TraceEventEvaluation> Evaluations { get { return _evaluations; } }

        [DataMember(IsRequired = true)]
        public int EventId { get; internal set; }

        [DataMember(IsRequired = true)]
        public int ParentEventId { get; internal set; }

        [DataMember(IsRequired = true)]
        public TimeSpan Timestamp { get; internal set; }

        [DataMember(IsRequired = true)]
        public long EventFrameId { get; internal set; }

        [DataMember]
        public String DisplayName { get; internal set; }

        [DataMember]
        public String Result { get; internal set; }

        [DataMember(IsRequired = true)]
        public Boolean ValueChanged { get; internal set; }

        [DataMember(IsRequired = true)]
        public Guid SourceDefId { get; internal set; }

        [DataMember]
        public String StateIdentifier { get; internal set; }

        [DataMember(IsRequired = true)]
        public TraceActivityType ActivityType { get; internal set; }

        /// <summary>
        /// Not kept in step with the attribute list by this class; whoever sets it decides the
        /// value.
        /// </summary>
        [DataMember(IsRequired = true)]
        public int AttributeCount { get; internal set; }

        [DataMember(IsRequired = true)]
        public int EvaluationCount { get; internal set; }

        [DataMember]
        public String Context { get; internal set; }

        [DataMember]
        public String NestedEventId { get; internal set; }

        /// <summary>
        /// With EventId 7, this gives "TraceEvent #7: " followed by the activity type, four spaces,
        /// and the display name in single quotes.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0} #{1}: {2}    '{3}'", GetType().Name, EventId, ActivityType, DisplayName);
        }
    }

    [DataContract(Namespace = "http://www.rulevendor.example/XmlSchema/Schema")]
    public sealed class TraceEventAttribute
    {
        internal TraceEventAttribute(int eventId, string name, string value)
        {
            EventId = eventId;
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Leaves EventId at 0; it can be assigned later through the internal setter.
        /// </summary>
        internal TraceEventAttribute(string name, string value)
        {
            Name = name;
            Value = value;
        }

        [DataMember(IsRequired = true)]
        public int EventId { get; internal set; }

        [DataMember]
        public String Name { get; private set; }

        [DataMember]
        public String Value { get; private set; }

        public override string ToString()
        {
            return string.Format("{0}: {1}=\"{2}\"", GetType().Name, Name, Value);
        }
    }

    [DataContract(Namespace = "http://www.rulevendor.example/XmlSchema/Schema")]
    public sealed class TraceEventEvaluation
    {
        /// <summary>
        /// A plain field without DataMember, so it is not part of the data contract.
        /// </summary>
        internal TraceEventEvaluationDetail EvaluationDetail;

        internal TraceEventEvaluation(ITraceFrame rootFrame, String displayName, IInfoResolver resolver)
        {
            RootFrameId = rootFrame.FrameId;
            DisplayName = displayName;
            EvaluationDetail = EvalInfo.GetEvaluationDetailPairs(resolver, rootFrame, new TraceEventEvaluationDetailSourceKey());
        }

        /// <summary>
        /// Takes a frame id and a finished detail instead of a frame, so no resolver is needed.
        /// </summary>
        internal TraceEventEvaluation(long rootFrameId, String displayName, TraceEventEvaluationDetail evaluationDetail)
        {
            RootFrameId = rootFrameId;
            DisplayName = displayName;
            EvaluationDetail = evaluationDetail;
        }

        [DataMember(IsRequired = true)]
        public Int32 EventId { get; internal set; }

        [DataMember(IsRequired = true)]
        public long RootFrameId { get; private set; }

        [DataMember]
        public String DisplayName { get; private set; }
    }
}
