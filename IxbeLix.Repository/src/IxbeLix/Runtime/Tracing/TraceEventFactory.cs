/*
 * Turns a tree of execution trace frames into a flat, numbered stream of trace events that it
 * hands to an ITraceEventWriter. Generate walks the frames depth first and asks the IInfoResolver
 * to resolve each frame and build its events. Each new event's id becomes the parent id for the
 * events of its child frames. Every event passes through EnqueueTentativeEvent, which numbers it.
 * It then either writes the event at once through ConfirmEvent or, for the excluded process-style
 * activity types, holds it until a kept descendant arrives. Held events that never gain such a
 * descendant are dropped and their ids reused, so written ids stay consecutive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Repository.RuleElements;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Tracing
{
    internal sealed class TraceEventFactory
    {
        /// <summary>
        /// Indexed by the numeric value of a TraceActivityType; true marks the types that are held
        /// back unless superfluous events are included.
        /// </summary>
        private static readonly bool[] SuperfluousActivityTypes;

        private readonly IInfoResolver _infoResolver;
        /// <summary>
        /// Ids of confirmed events on the path from the root to the most recently confirmed event,
        /// innermost on top; used to build dotted nested ids.
        /// </summary>
        private readonly Stack<int> _eventIdHierarchy;
        /// <summary>
        /// Tentative events waiting for a kept descendant. It stays a parent-to-child chain because
        /// each insert first removes trailing entries that are not the new event's parent.
        /// </summary>
        private readonly LinkedList<TraceEvent> _superfluousEventQueue;
        
        private readonly bool _includeSuperfluousEvents;
        private readonly ITraceEventWriter _eventWriter;

        /// <summary>
        /// Last id handed out. It is decremented when queued events are dropped, so it always
        /// equals the id of the newest queued or confirmed event.
        /// </summary>
        private int _currentEventId;

        public TraceEventFactory(IInfoResolver infoResolver, bool includeSuperfluousEvents, ITraceEventWriter eventWriter)
        {
            _infoResolver = infoResolver;
            _includeSuperfluousEvents = includeSuperfluousEvents;
            _eventWriter = eventWriter;

            _eventIdHierarchy = new Stack<int>(10);
            _superfluousEventQueue = new LinkedList<TraceEvent>();
        }

        /// <summary>
        /// The array is filled by position in the enum's value list, so lookups by
        /// (int)ActivityType line up only while the enum's values equal their positions.
        /// </summary>
        static TraceEventFactory()
        {
            var traceActivityTypes = (TraceActivityType[])EnumUtility.GetValues(typeof(TraceActivityType));
            SuperfluousActivityTypes = new bool[traceActivityTypes.Length];
            for (int i = 0; i < traceActivityTypes.Length; i++)
            {
                switch (traceActivityTypes[i])
                {
                    case TraceActivityType.ProcessCollectionMember:
                    case TraceActivityType.ProcessField:
                    case TraceActivityType.ProcessEntity:
                    case TraceActivityType.ProcessCollection:
                    case TraceActivityType.ProcessDecision:
                        SuperfluousActivityTypes[i] = true;
                        break;
                    default:
                        SuperfluousActivityTypes[i] = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Queued tentative events already hold ids but have not been written, so they are
        /// subtracted from the count.
        /// </summary>
        public int EventCount
        {
            get { return _currentEventId - _superfluousEventQueue.Count;}
        }

        /// <summary>
        /// Pops entries until the parent is on top, pushes the event and joins the stack root
        /// first. With 1 then 2 on the stack, event 3 under parent 1 pops 2 and yields "1.3". A
        /// parent not on the stack, such as 0 for top-level events, empties it and yields just "3".
        /// </summary>
        private string GetNestedEventId(int parentEventId, int eventId)
        {
            while (_eventIdHierarchy.Count > 0 && _eventIdHierarchy.Peek() != parentEventId)
            {
                _eventIdHierarchy.Pop();
            }

            _eventIdHierarchy.Push(eventId);

            // A stack enumerates top first, so Reverse puts the outermost id first.
            return string.Join(".", _eventIdHierarchy.Reverse());
        }

        /// <summary>
        /// Returns the id the event finally keeps, which callers use as the parent id of later
        /// events.
        /// </summary>
        private int EnqueueTentativeEvent(TraceEvent traceEvent)
        {
            traceEvent.EventId = ++_currentEventId;
            
            bool isSuperfluousEvent = !_includeSuperfluousEvents && SuperfluousActivityTypes[(int)traceEvent.ActivityType];
            if (isSuperfluousEvent || _superfluousEventQueue.Count > 0)
            {
                var node = _superfluousEventQueue.AddLast(traceEvent);
                // Removes queued events that are not the new event's parent, reclaiming one id
                // each. With A=1 and its child B=2 queued, C under A first gets 3; B is then
                // removed and C is renumbered 2, leaving A then C.
                while (node.Previous != null && node.Previous.Value.EventId != traceEvent.ParentEventId)
                {
                    _superfluousEventQueue.Remove(node.Previous);
                    _currentEventId--;
                }
                traceEvent.EventId = _currentEventId;
                // A kept event confirms the whole queued ancestor chain in order before itself.
                // This writes parents before children and lets the nested-id stack see them in
                // order.
                if (!isSuperfluousEvent)
                {
                    foreach (var @event in _superfluousEventQueue)
                    {
                        ConfirmEvent(@event);
                    }
                    _superfluousEventQueue.Clear();
                }
            }
            else
            {
                ConfirmEvent(traceEvent);
            }

            return traceEvent.EventId;
        }

        /// <summary>
        /// Counts are set before the event is written so that it carries them. Attributes and
        /// evaluations are then stamped with the event's final id and written after it.
        /// </summary>
        private void ConfirmEvent(TraceEvent traceEvent)
        {
            traceEvent.NestedEventId = GetNestedEventId(traceEvent.ParentEventId, traceEvent.EventId);

            traceEvent.AttributeCount = traceEvent.Attributes?.Count ?? 0;
            traceEvent.EvaluationCount = traceEvent.Evaluations?.Count ?? 0;
            _eventWriter.AddEvent(traceEvent);

            if (traceEvent.Attributes != null)
            {
                foreach (var traceEventAttribute in traceEvent.Attributes)
                {
                    traceEventAttribute.EventId = traceEvent.EventId;
                    _eventWriter.AddAttribute(traceEventAttribute);
                }
            }

            if (traceEvent.Evaluations != null)
            {
                foreach (var traceEventEvaluation in traceEvent.Evaluations)
                {
                    traceEventEvaluation.EventId = traceEvent.EventId;
                    _eventWriter.AddEvaluation(traceEventEvaluation);
                }
            }
        }

        private void Load_UnknownEvent(int parentEventId, ITraceFrame frame)
        {
            var traceEvent = _infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.Unknown, null, frame.Result, false,
                Guid.Empty, Guid.Empty);
            EnqueueTentativeEvent(traceEvent);
        }
        
        /// <summary>
        /// Builds, but neither numbers nor writes, an event named "Runtime Error". It copies every
        /// frame aspect into an attribute and takes its result from the "Type" aspect.
        /// </summary>
        public static TraceEvent CreateErrorTraceEvent(int parentEventId, ITraceFrame frame, IInfoResolver infoResolver)
        {
            var traceEvent = infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.Error,
                "Runtime Error", null, false, Guid.Empty, Guid.Empty);
            foreach (var aspect in frame.Aspects)
            {
                traceEvent.AddAttribute(aspect.Name, aspect.Value);
            }
            traceEvent.Result = frame.GetAspectValue("Type");
            return traceEvent;
        }

        /// <summary>
        /// Starts with parent id 0 and an empty definition id.
        /// </summary>
        public void Generate(ITraceFrame rootFrame)
        {
            Guid containerDefId = Guid.Empty;
            Generate(0, rootFrame, ref containerDefId, ref containerDefId);
        }

        /// <summary>
        /// Returns a nonzero event id only for an OptimizedExclusiveRuleValueInfo element, which
        /// tells Generate_ChildEvents to place later sibling frames under that event. Every other
        /// path returns 0.
        /// </summary>
        private int Generate(int parentEventId, ITraceFrame frame, ref Guid languageRuleDefId, ref Guid legacyDecisionTableDefId)
        {
            switch (frame.ActivityType)
            {
                case TraceActivityType.ProcessElement:
                    var activityInfo = _infoResolver.ResolveInfo(frame.StateValueId) as ITraceEventInfo;
                    if (activityInfo == null)
                    {
                        Load_UnknownEvent(parentEventId, frame);
                    }
                    else
                    {
                        Guid defId;
                        // The decision table id is captured only while it is still empty, so an
                        // outer id passes down unchanged.
                        if (legacyDecisionTableDefId == Guid.Empty && _infoResolver.IsDecisionTableRuleElement(activityInfo.InfoId, out defId))
                        {
                            legacyDecisionTableDefId = defId;
                        }
                        // The out argument overwrites languageRuleDefId, so the old value is saved
                        // to detect a change.
                        var languageRuleDefIdTemp = languageRuleDefId;
                        bool isPassthrough;
                        // A LanguageRule event is emitted only when the rule id changes, and it
                        // becomes the parent of this element's events. Frames that are not such
                        // elements clear the id.
                        if (_infoResolver.IsBLRuleElement(activityInfo.InfoId, out languageRuleDefId, out isPassthrough))
                        {
                            if (languageRuleDefId != languageRuleDefIdTemp)
                            {
                                var traceEvent = _infoResolver.CreateTraceEvent(parentEventId, frame,
                                    TraceActivityType.LanguageRule, null, null, false, languageRuleDefId,
                                    legacyDecisionTableDefId);
                                parentEventId = EnqueueTentativeEvent(traceEvent);
                            }
                        }
                        else
                        {
                            languageRuleDefId = Guid.Empty;
                        }
                        var id = 0;
                        foreach (var traceEventFrameSet in activityInfo.GenerateTraceEvent(parentEventId, frame, _infoResolver, languageRuleDefId, legacyDecisionTableDefId))
                        {
                            // Passthrough elements and sets without an event write nothing; they
                            // use the set's own parent id, or else the current parent.
                            if (traceEventFrameSet.TraceEvent != null && !isPassthrough)
                            {
                                id = EnqueueTentativeEvent(traceEventFrameSet.TraceEvent);
                            }
                            else
                            {
                                id = traceEventFrameSet.ParentEventId ?? parentEventId;
                            }
                            Generate_ChildEvents(id, traceEventFrameSet.ChildFrames, ref languageRuleDefId, legacyDecisionTableDefId);
                            // Each later frame set nests under this set's event, so the sets form
                            // a chain rather than siblings.
                            parentEventId = id;
                            foreach (var childEventFrameSet in traceEventFrameSet.ChildEvents)
                            {
                                // Extra child events are re-parented to this set's event before
                                // they are numbered, and each one's frames recurse under that
                                // child event.
                                childEventFrameSet.TraceEvent.ParentEventId = parentEventId;
                                id = EnqueueTentativeEvent(childEventFrameSet.TraceEvent);
                                Generate_ChildEvents(id, childEventFrameSet.ChildFrames, ref languageRuleDefId, legacyDecisionTableDefId);
                            }
                        }
                        if (activityInfo is OptimizedExclusiveRuleValueInfo)
                        {
                            return id;
                        }
                    }
                    break;
                case TraceActivityType.Passthrough:
                case TraceActivityType.EngineRequest:
                case TraceActivityType.ProcessAgenda:
                    // These frames produce no event of their own, and their children attach to the
                    // current parent.
                    Generate_ChildEvents(parentEventId, frame.GetNonPassthroughChildFrames(), ref languageRuleDefId, legacyDecisionTableDefId);
                    break;
                case TraceActivityType.ValueSet:
                    Generate_ValueSet(parentEventId, frame);
                    break;
                case TraceActivityType.MemberAdded:
                    Generate_MemberAdded(parentEventId, frame);
                    break;
                case TraceActivityType.MemberRemoved:
                    Generate_MemberRemoved(parentEventId, frame);
                    break;
                case TraceActivityType.Error:
                    Generate_Error(parentEventId, frame);
                    break;
                case TraceActivityType.EvaluateFunction:
                case TraceActivityType.EvaluateFunctionArgument:
                    // Nothing to do with these frames - other frames will handle.
                    break;
                // Any other activity type becomes an Unknown event that carries the frame's
                // result.
                default:
                    Load_UnknownEvent(parentEventId, frame);
                    break;
            }

            return 0;
        }

        /// <summary>
        /// containerDefId is shared by reference, so a language rule id set by one child is seen by
        /// later siblings and by the caller. The decision table id is reset to its entry value
        /// whenever a child returns 0.
        /// </summary>
        private void Generate_ChildEvents(int parentEventId, IEnumerable<ITraceFrame> childFrames, ref Guid containerDefId, Guid legacyDecisionTableDefId)
        {
            var lastParentEventId = parentEventId;
            var tempLegacyDecisionTableDefId = legacyDecisionTableDefId;
            foreach (var childFrame in childFrames)
            {
                var newParentEventId = Generate(parentEventId, childFrame, ref containerDefId, ref legacyDecisionTableDefId);
                // A positive result makes the following siblings children of that event; otherwise
                // the parent reverts to the one given on entry.
                if (newParentEventId > 0)
                {
                    parentEventId = newParentEventId;
                }
                else
                {
                    parentEventId = lastParentEventId;
                    legacyDecisionTableDefId = tempLegacyDecisionTableDefId;
                }
            }
        }
        
        /// <summary>
        /// Only non-system fields and variables produce ValueSet events. Other resolved infos and
        /// system fields are skipped without any event.
        /// </summary>
        private void Generate_ValueSet(int parentEventId, ITraceFrame frame)
        {
            var field = _infoResolver.ResolveInfo(frame.StateValueId);
            string name;
            if (field is IFieldInfo)
            {
                if (((IFieldInfo)field).IsSystemField)
                    return;

                name = ((IFieldInfo)field).Name;
            }
            else if (field is IVariableInfo)
            {
                name = ((IVariableInfo)field).Name;
            }
            else
            {
                return;
            }

            // The event name is the field or variable name, the result is the frame's value, and
            // the changed flag comes from the frame's value-changed aspect.
            var traceEvent = _infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.ValueSet, name, frame.Value, frame.HasValueChangedAspect(),
                Guid.Empty, Guid.Empty);
            EnqueueTentativeEvent(traceEvent);
        }

        private void Generate_MemberAdded(int parentEventId, ITraceFrame frame)
        {
            // Frames that do not resolve to an IExecutableInfo produce no event. Otherwise the
            // event is named after the resolved entity and carries the member index as its result
            // text.
            var entity = _infoResolver.ResolveInfo(frame.StateValueId) as IExecutableInfo;
            if (entity == null)
                return;

            int memberIndex = frame.MemberIndex;
            var traceEvent = _infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.MemberAdded, entity.Name, memberIndex.ToString(), false,
                Guid.Empty, Guid.Empty);
            EnqueueTentativeEvent(traceEvent);
        }

        private void Generate_MemberRemoved(int parentEventId, ITraceFrame frame)
        {
            // Mirrors Generate_MemberAdded but emits a MemberRemoved event.
            var entity = _infoResolver.ResolveInfo(frame.StateValueId) as IExecutableInfo;
            if (entity == null)
                return;

            int memberIndex = frame.MemberIndex;
            var traceEvent = _infoResolver.CreateTraceEvent(parentEventId, frame, TraceActivityType.MemberRemoved, entity.Name, memberIndex.ToString(), false,
                Guid.Empty, Guid.Empty);
            EnqueueTentativeEvent(traceEvent);
        }

        /// <summary>
        /// Unlike CreateErrorTraceEvent, this numbers the error event and sends it on to be written
        /// or queued.
        /// </summary>
        private void Generate_Error(int parentEventId, ITraceFrame frame)
        {
            var traceEvent = CreateErrorTraceEvent(parentEventId, frame, _infoResolver);
            EnqueueTentativeEvent(traceEvent);
        }
    }
}
