/*
 * Collects an execution trace in memory and then serves it back for reading. Frames and their
 * aspects arrive through BeginFrame and RecordAspect and are kept in a frame store.
 * CreateExecutionTrace walks the frame tree from the root frame and turns it into a flat list of
 * events, each with its own attributes and evaluations. The same object then acts as the trace,
 * the frame navigator and the event reader and navigator. BeginTrace supplies the info resolver
 * and the root frame id, and EndTrace sets the duration that scales progress reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Logic.SyntaxFunctions.String;
using IxbeLix.Runtime.Execution.Instrumentation.Tracing.Writers;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Runtime.Tracing.Readers;

namespace IxbeLix.Runtime.Tracing.Writers
{
	internal class InMemoryTraceWriter : ITraceWriter, IDisposable, IExecutionTrace, ITraceFrameNavigator, ITraceEventReader, ITraceEventNavigator, ITraceEventWriter
	{
		private const string TraceXmlNamespaceUri = "http://schemas.vendor.example/XmlSchema/Schema";

		/// <summary>
		/// Shared empty results, returned when an event has no stored attributes or evaluations, so
		/// no new array is allocated for it.
		/// </summary>
		private static readonly TraceEventAttribute[] EmptyAttributeArray = new TraceEventAttribute[0];
		private static readonly TraceEventEvaluation[] EmptyEvaluationArray = new TraceEventEvaluation[0];

		private readonly IFrameStore _frameStore;
		/// <summary>
		/// Taken at construction; frame timestamps are stored as offsets from this moment, and
		/// EndTrace measures the total duration from it.
		/// </summary>
		private readonly DateTimeOffset _start;
		private DateTime _end;
		private IInfoResolver _infoResolver;
		private int _frameCount;
		private readonly List<TraceEvent> _events;
		/// <summary>
		/// Keyed by TraceEvent.EventId; a list is created only when the first attribute for that id
		/// arrives.
		/// </summary>
		private readonly Dictionary<int, List<TraceEventAttribute>> _eventAttributes;
		private readonly Dictionary<int, List<TraceEventEvaluation>> _eventEvaluations;
		/// <summary>
		/// Set only by EndTrace and used as the divisor for progress percentages.
		/// </summary>
		private long _totalDurationTicks;
		private bool _includeSuperfluousEvents;

		/// <summary>
		/// Zero until BeginTrace sets it to 1; root lookup and XML output both start from the frame
		/// with this id.
		/// </summary>
		private long _rootFrameId;
		/// <summary>
		/// Counts events added since construction or the last Dispose, and drives the
		/// every-tenth-event progress report.
		/// </summary>
		private int _eventCounter;

		public InMemoryTraceWriter()
		{
			_frameStore = new FrameStore();
			_events = new List<TraceEvent>();
			_eventAttributes = new Dictionary<int, List<TraceEventAttribute>>();
			_eventEvaluations = new Dictionary<int, List<TraceEventEvaluation>>();
			_start = HighResolutionTimer.Instance.UtcNow;
		}

		public void Dispose()
		{
			// Only events and their lookups are cleared; stored frames remain, so a later
			// CreateExecutionTrace with frames present regenerates the events.
			_events.Clear();
			_eventAttributes.Clear();
			_eventEvaluations.Clear();
			_eventCounter = 0;
		}

		public void BeginTrace(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, System.Threading.CancellationToken cancelToken)
		{
			_infoResolver = resolver;
			// The root id is fixed at 1, so the engine must give the outermost frame this id or
			// GetRootFrame returns null.
			_rootFrameId = 1;
			_includeSuperfluousEvents = includeSuperfluousTraceEvents;
		}

		public void EndTrace(DateTime timestamp)
		{
			_end = timestamp;
			// Example: an EndTrace five seconds after construction gives 50,000,000 ticks.
			_totalDurationTicks = _end.Ticks - _start.Ticks;
		}

		public void BeginFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId,
			int infoId)
		{
			// The lambda reads _infoResolver when the Lazy value is first used, not when the frame
			// is created.
			_frameStore.StoreFrame(new V4TraceFrame(
				this,
				new Lazy<IInfoResolver>(() => _infoResolver),
				timestamp - _start,
				frameId,
				parentFrameId,
				type,
				containerId,
				infoId));
			// Interlocked keeps the count exact if BeginFrame is called from several threads at
			// once.
			Interlocked.Increment(ref _frameCount);
		}

		/// <summary>
		/// End events are ignored, so frames carry only their start time.
		/// </summary>
		public void EndFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId)
		{
		}

		public void RecordAspect(DateTime timestamp, long frameId, string name, string value, TraceDataType dataType)
		{
			_frameStore.StoreAspect(new V4TraceAspect(name, value, dataType), frameId);
		}

		public void Close(bool isDisposing)
		{
		}

		int ITraceWriter.FrameCount => _frameCount;

		public IExecutionTrace CreateExecutionTrace()
		{
			// Generation runs at most once while events exist, and is skipped when no frame was
			// stored.
			if (_events.Count > 0 || _frameCount == 0)
				return this;

			// The factory hands each generated event, attribute and evaluation back through the
			// ITraceEventWriter members below.
			var eventFactory = new TraceEventFactory(_infoResolver, _includeSuperfluousEvents, this);
			eventFactory.Generate(GetRootFrame());
			return this;
		}
		
		public event ProgressUpdateEventHandler ProgressUpdated;

		void ITraceEventWriter.AddEvent(TraceEvent traceEvent)
		{
			_events.Add(traceEvent);
			_eventCounter++;
			// Progress is raised on the 10th, 20th, 30th event and so on, which limits how often
			// handlers are called.
			if (_eventCounter % 10 == 0)
				UpdateTraceEventGenerationProgress(traceEvent.Timestamp.Ticks, CommonMessages.GeneratingTraceEvents);
		}

		void ITraceEventWriter.AddAttribute(TraceEventAttribute attribute)
		{
			if (!_eventAttributes.TryGetValue(attribute.EventId, out var attributeList))
			{
				attributeList = new List<TraceEventAttribute>();
				_eventAttributes[attribute.EventId] = attributeList;
			}

			attributeList.Add(attribute);
		}

		void ITraceEventWriter.AddEvaluation(TraceEventEvaluation evaluation)
		{
			if (!_eventEvaluations.TryGetValue(evaluation.EventId, out var evalList))
			{
				evalList = new List<TraceEventEvaluation>();
				_eventEvaluations[evaluation.EventId] = evalList;
			}

			evalList.Add(evaluation);
		}

		private void UpdateTraceEventGenerationProgress(long eventTicks, string message)
		{
			// Multiplying before dividing keeps precision in long arithmetic: an event at
			// 2,500,000 ticks in a 10,000,000-tick trace reports 25.
			ProgressUpdated?.Invoke(this, new ProgressUpdateEventArgs((int) (100*eventTicks/_totalDurationTicks), message));
		}

		/// <summary>
		/// Depth-first pre-order: a frame comes before all of its descendants, and each child's
		/// subtree is finished before the next child. A null parent yields nothing.
		/// </summary>
		private IEnumerable<V4TraceFrame> GetHierarchicallyOrderedFrames(V4TraceFrame parent)
		{
			if (parent != null)
			{
				yield return parent;
				foreach (var child in _frameStore.GetChildFrames(parent.FrameId).SelectMany(GetHierarchicallyOrderedFrames))
				{
					yield return child;
				}
			}
		}

		private V4TraceFrame GetRootFrameTraceMessage()
		{
			return _frameStore.TryGetFrame(_rootFrameId, out var message) ? message : null;
		}

		private static bool EventMatchesWildcardFilter(TraceEvent traceEvent, string pattern)
		{
			// An event matches if any one of its display name, result or state identifier fits the
			// pattern.
			return new[] { traceEvent.DisplayName, traceEvent.Result, traceEvent.StateIdentifier }.Any(value => StringFunctionBase.WildcardMatch(value, pattern, false));
		}

		public ITraceEventReader EventReader => this;

		public int FrameCount => _frameCount;

		/// <summary>
		/// Returns null when no frame has this id.
		/// </summary>
		public ITraceFrame GetFrame(long frameId)
		{
			return ((ITraceFrameNavigator) this).GetFrame(frameId);
		}

		public ITraceFrame GetRootFrame()
		{
			return GetRootFrameTraceMessage();
		}

		public string GetXml(TraceFrameXmlWriterSettings settings)
		{
			var sb = new StringBuilder();
			// Disposing the writer at the end of the using block flushes it, so the builder holds
			// the complete document before ToString.
			using (var writer = XmlWriter.Create(sb, settings.XmlWriterSettings))
			{
				((IExecutionTrace) this).WriteXml(writer, settings);
			}
			return sb.ToString();
		}

		public string GetXml()
		{
			var settings = new TraceFrameXmlWriterSettings();
			var sb = new StringBuilder();
			using (var writer = XmlWriter.Create(sb, settings.XmlWriterSettings))
			{
				((IExecutionTrace) this).WriteXml(writer, settings);
			}
			return sb.ToString();
		}

		/// <summary>
		/// An in-memory trace has no manifest; reading this property always throws.
		/// </summary>
		public TraceManifest Manifest => throw IntegrationExceptionFactory.CannotGenerateManifestForInMemoryTrace();

		public RuleApplicationDef RuleApplicationDef => _infoResolver.GetRuleApplicationDef();

		public void WriteExportPackage(string path)
		{
			throw IntegrationExceptionFactory.CannotWriteExportPackageForInMemoryTrace();
		}

		public void WriteXml(string path, TraceFrameXmlWriterSettings settings)
		{
			// FileMode.Create replaces any existing file, and FileShare.None blocks other access
			// while it is written.
			using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var writer = XmlWriter.Create(stream, settings.XmlWriterSettings))
			{
				((IExecutionTrace) this).WriteXml(writer, settings);
			}
		}

		public void WriteXml(string path)
		{
			var settings = new TraceFrameXmlWriterSettings();
			using (var stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var writer = XmlWriter.Create(stream, settings.XmlWriterSettings))
			{
				((IExecutionTrace) this).WriteXml(writer, settings);
			}
		}

		public void WriteXml(XmlWriter writer, TraceFrameXmlWriterSettings settings)
		{
			try
			{
				// Holds the ids of open Frame elements, so the XML nesting follows the parent
				// links of the frames.
				var parentStack = new Stack<long>();
				parentStack.Push(_rootFrameId);

				writer.WriteStartElement("IxbeLixTrace", TraceXmlNamespaceUri);
				writer.WriteAttributeString("version", TraceFrameXmlWriterSettings.IxbeLixTraceFrameXmlVersion.ToString());
				writer.WriteAttributeString("ruleApplication", _infoResolver.RuleApplicationName);
				writer.WriteAttributeString("ruleAppId", XmlConvert.ToString(_infoResolver.RuleApplicationDefId));

				writer.WriteStartElement("Frames", TraceXmlNamespaceUri);

				var frameElementCount = 0;
				foreach (var frame in GetHierarchicallyOrderedFrames(GetRootFrameTraceMessage()))
				{
					// Closes open Frame elements until the current frame's parent is on top.
					// Example: root 1 has children 2 and 3, and 2 has child 4; the order is 1, 2,
					// 4, 3, and at frame 3 the stack [1, 2, 4] pops 4 and 2. The count guard skips
					// this for the root, where only the seed id is on the stack.
					while (frameElementCount > 0 && parentStack.Peek() != frame.ParentFrameId)
					{
						writer.WriteEndElement();
						frameElementCount--;
						parentStack.Pop();
					}

					parentStack.Push(frame.FrameId);
					writer.WriteStartElement("Frame", TraceXmlNamespaceUri);
					frameElementCount++;

					if (settings.IncludeFrameId)
						writer.WriteAttributeString("id", XmlConvert.ToString(frame.FrameId));

					if (settings.IncludeTimestamp)
						writer.WriteAttributeString("timestamp", XmlConvert.ToString(frame.Timestamp));

					writer.WriteAttributeString("type", frame.FrameType);

					// A StateValueId of zero means there is no source definition to resolve.
					if (settings.IncludeSourceDefId && frame.StateValueId != 0)
						writer.WriteAttributeString("defId", XmlConvert.ToString(_infoResolver.ResolveSourceDefId(frame.StateValueId)));

					if (settings.IncludeStateId && frame.StateContainerId != Guid.Empty && frame.StateValueKey != null)
						writer.WriteAttributeString("stateId", _infoResolver.ResolveStateId(frame.StateContainerId, frame.StateValueId));

					// Aspects are written inside the current Frame element before any child Frame
					// opens, so they stay attached to their own frame.
					foreach (var aspect in _frameStore.GetAspects(frame.FrameId))
					{
						writer.WriteStartElement("Aspect", TraceXmlNamespaceUri);
						writer.WriteAttributeString("name", aspect.Name);
						writer.WriteAttributeString("type", aspect.DataType.ToString());
						writer.WriteString(aspect.Value);
						writer.WriteEndElement(); // Aspect
					}
				}

				// Closes the Frame elements still open after the last frame, which are the ones on
				// the path from the root to it.
				for (var i = 0; i < frameElementCount; i++)
					writer.WriteEndElement(); // Frame
				writer.WriteEndElement(); // Frames
				writer.WriteEndElement(); // IxbeLixTrace
			}
			catch
			{
				// When writing fails, the generated events are cleared and the original exception
				// is rethrown.
				Dispose();
				throw;
			}
		}

		#region ITraceFrameNavigator Members

		ITraceFrame ITraceFrameNavigator.GetRootFrame()
		{
			return GetRootFrameTraceMessage();
		}

		ITraceFrame ITraceFrameNavigator.GetFrame(long frameId)
		{
			return _frameStore.TryGetFrame(frameId, out var frame) ? frame : null;
		}

		ITraceFrameCollection ITraceFrameNavigator.GetChildFrames(ITraceFrame frame)
		{
			var childFrames = _frameStore.GetChildFrames(frame.FrameId).ToArray();
			// Frames without children share the empty collection instead of wrapping an empty
			// array.
			return childFrames.Length > 0 ? new V4TraceFrameCollection(childFrames) : V4TraceFrameCollection.Empty;
		}

		ITraceAspect ITraceFrameNavigator.GetAspect(ITraceFrame frame, string aspectName)
		{
			// Names are compared with ordinal, case-sensitive string equality; the result is null
			// when no aspect has the name.
			return _frameStore.GetAspects(frame.FrameId).FirstOrDefault(a => a.Name == aspectName);
		}

		ITraceAspectCollection ITraceFrameNavigator.GetAspects(ITraceFrame frame)
		{
			// A null frame gives the empty collection rather than a lookup.
			return frame != null ? new V4TraceAspectCollection(_frameStore.GetAspects(frame.FrameId)) : V4TraceAspectCollection.Empty;
		}

		#endregion

		#region ITraceEventReader Members

		int ITraceEventReader.EventCount => _events.Count;

		ITraceEventCollection ITraceEventReader.GetAllEvents()
		{
			return new TraceEventCollection(_infoResolver.GetRuleApplicationDef(), _events.Count, this, this, this);
		}

		TraceEventAttribute[] ITraceEventReader.GetAttributes(TraceEvent traceEvent)
		{
			// Returns a copy of the stored list, so changes made by the caller do not reach it.
			return _eventAttributes.TryGetValue(traceEvent.EventId, out var retVal) ? retVal.ToArray() : EmptyAttributeArray;
		}

		TraceEventEvaluation[] ITraceEventReader.GetEvaluations(TraceEvent traceEvent)
		{
			return _eventEvaluations.TryGetValue(traceEvent.EventId, out var retVal) ? retVal.ToArray() : EmptyEvaluationArray;
		}

		ITraceEventCollection ITraceEventReader.GetFilteredEvents(string filterPattern)
		{
			var filter = ((ITraceEventNavigator) this).GetFilteredEvents(filterPattern);
			// The filter runs here only to count matches for the collection.
			return new TraceEventCollection(_infoResolver.GetRuleApplicationDef(), filter.Count(), this, this, this, filterPattern);
		}

		ITraceEventCollection ITraceEventReader.GetFilteredEvents(Guid sourceDefId)
		{
			var filter = ((ITraceEventNavigator) this).GetFilteredEvents(sourceDefId);
			return new TraceEventCollection(_infoResolver.GetRuleApplicationDef(), filter.Count(), this, this, this, sourceDefId);
		}

		TraceEventEvaluationDetail ITraceEventReader.GetEvaluationDetail(TraceEventEvaluation evaluation)
		{
			ITraceFrame frame = GetFrame(evaluation.RootFrameId);
			return EvalInfo.GetEvaluationDetailPairs(_infoResolver, frame, new TraceEventEvaluationDetailSourceKey());
		}

		#endregion

		#region ITraceEventNavigator Members

		IEnumerable<TraceEvent> ITraceEventNavigator.GetUnfilteredEvents()
		{
			return _events.ToArray();
		}

		IEnumerable<TraceEvent> ITraceEventNavigator.GetUnfilteredEvents(int startIndex, int length)
		{
			// Paging is 1-based and clamped. With 5 events, startIndex 4 and length 10, length
			// becomes 2 and events 4 and 5 are copied. With no events, length ends at 0 and an
			// empty array is returned.
			if (startIndex < 1)
				startIndex = 1;

			if (startIndex > _events.Count)
				startIndex = Math.Max(_events.Count, 1);

			if (length < 1)
				length = 1;

			if (startIndex + length - 1 > _events.Count)
				length = _events.Count - startIndex + 1;

			var retVal = new TraceEvent[length];
			_events.CopyTo(startIndex - 1, retVal, 0, length);
			return retVal;
		}

		IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(string filterPattern)
		{
			// A pattern without '*' is wrapped so it matches anywhere: "abc" becomes "*abc*".
			var wildcardPattern = filterPattern.Contains('*') ? filterPattern : string.Format("*{0}*", filterPattern);
			return _events.Where(traceEvent => EventMatchesWildcardFilter(traceEvent, wildcardPattern)).ToArray();
		}

		IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(string filterPattern, int startIndex, int length)
		{
			if (startIndex < 1)
				startIndex = 1;

			// Clamped against all events; a start beyond the filtered matches is caught below and
			// returns an empty array.
			if (startIndex > _events.Count)
				startIndex = _events.Count;

			var wildcardPattern = filterPattern.Contains('*') ? filterPattern : string.Format("*{0}*", filterPattern);
			var filtered = _events.Where(traceEvent => EventMatchesWildcardFilter(traceEvent, wildcardPattern)).ToArray();

			if (startIndex > filtered.Length)
				return new TraceEvent[0];

			if (startIndex + length - 1 > filtered.Length)
				length = filtered.Length - startIndex + 1;

			var retVal = new TraceEvent[length];
			Array.Copy(filtered, startIndex - 1, retVal, 0, length);
			return retVal;
		}

		IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(Guid sourceDefId)
		{
			// Keeps only events whose SourceDefId is exactly this Guid.
			return _events.Where(traceEvent => traceEvent.SourceDefId == sourceDefId).ToArray();
		}

		IEnumerable<TraceEvent> ITraceEventNavigator.GetFilteredEvents(Guid sourceDefId, int startIndex, int length)
		{
			if (startIndex < 1)
				startIndex = 1;

			if (startIndex > _events.Count)
				startIndex = _events.Count;

			// Paging runs over the filtered array, so startIndex 1 means the first match and not
			// the first event overall.
			var filtered = _events.Where(traceEvent => traceEvent.SourceDefId == sourceDefId).ToArray();

			if (startIndex > filtered.Length)
				return new TraceEvent[0];

			if (startIndex + length - 1 > filtered.Length)
				length = filtered.Length - startIndex + 1;

			var retVal = new TraceEvent[length];
			Array.Copy(filtered, startIndex - 1, retVal, 0, length);
			return retVal;
		}

		#endregion
	}
}
