/*
 * Exposes the trace events of one rule-application run as an enumerable collection, narrowed by a
 * text filter pattern, by a source definition id, or not at all, and writes them out as XML or
 * tab-delimited text. Every enumeration and export asks the event navigator again through
 * GetTraceEvents, so an instance can be enumerated more than once. The frame navigator and the
 * event reader are used only while writing XML, to fetch attributes, evaluations and the frame
 * each evaluation points at.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using IxbeLix.Common.Exceptions;
using IxbeLix.Runtime.Tracing.Frames;
using IxbeLix.Repository;
using IxbeLix.Runtime.Tracing.Readers;

namespace IxbeLix.Runtime.Tracing.Events
{
	internal sealed class TraceEventCollection : ITraceEventCollection
	{
		/// <summary>
		/// Count supplied by the caller at construction; nothing here recomputes it from the
		/// navigator or from the active filter.
		/// </summary>
		private readonly int _eventCount;
		private readonly IExecutionTrace _frameNavigator;
		private readonly ITraceEventReader _eventReader;
		private readonly ITraceEventNavigator _eventNavigator;
		private readonly RuleApplicationDef _ruleAppDef;
		private readonly string _filterPattern;
		private readonly Guid _sourceDefGuid;

		/// <summary>
		/// A non-null pattern wins, then a non-empty source id, else all events are returned. Each
		/// constructor sets at most one of the two, so only one branch applies to a given instance.
		/// </summary>
		private IEnumerable<TraceEvent> GetTraceEvents()
		{
			if (_filterPattern != null)
			{
				return _eventNavigator.GetFilteredEvents(_filterPattern);
			}
			if (_sourceDefGuid != Guid.Empty)
			{
				return _eventNavigator.GetFilteredEvents(_sourceDefGuid);
			}
			return _eventNavigator.GetUnfilteredEvents();

		}

		IEnumerator<TraceEvent> IEnumerable<TraceEvent>.GetEnumerator()
		{
			return GetTraceEvents().GetEnumerator();
		}



		IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetTraceEvents().GetEnumerator();
		}

		/// <summary>
		/// Paged variant with the same precedence as the parameterless overload; startEvent and
		/// length are passed to the navigator unchanged, so their range checks happen there.
		/// </summary>
		private IEnumerable<TraceEvent> GetTraceEvents(int startEvent, int length)
		{
			if (_filterPattern != null)
			{
				return _eventNavigator.GetFilteredEvents(_filterPattern, startEvent, length);
			}
			if (_sourceDefGuid != Guid.Empty)
			{
				return _eventNavigator.GetFilteredEvents(_sourceDefGuid, startEvent, length);
			}
			return _eventNavigator.GetUnfilteredEvents(startEvent, length);
		}

		internal TraceEventCollection(
			RuleApplicationDef ruleAppDef,
			int eventCount,
			IExecutionTrace frameNavigator,
			ITraceEventReader eventReader,
			ITraceEventNavigator eventNavigator
		)
		{
			_eventCount = eventCount;
			_frameNavigator = frameNavigator;
			_eventReader = eventReader;
			_eventNavigator = eventNavigator;
			_ruleAppDef = ruleAppDef;
		}

		internal TraceEventCollection(
			RuleApplicationDef ruleAppDef,
			int eventCount,
			IExecutionTrace frameNavigator,
			ITraceEventReader eventReader,
			ITraceEventNavigator eventNavigator,
			string filterPattern
			)
			: this(ruleAppDef, eventCount, frameNavigator, eventReader, eventNavigator)
		{
			_filterPattern = filterPattern;
		}

		/// <summary>
		/// Passing Guid.Empty gives the same result as passing no source filter, because
		/// GetTraceEvents treats the empty guid as unset.
		/// </summary>
		internal TraceEventCollection(
			RuleApplicationDef ruleAppDef,
			int eventCount,
			IExecutionTrace frameNavigator,
			ITraceEventReader eventReader,
			ITraceEventNavigator eventNavigator,
			Guid sourceDefId
			)
			: this(ruleAppDef, eventCount, frameNavigator, eventReader, eventNavigator)
		{
			_sourceDefGuid = sourceDefId;
		}

		public int EventCount
		{
			get { return _eventCount; }
		}

		public IEnumerable<TraceEvent> GetEventPage(int startEvent, int length)
		{
			return GetTraceEvents(startEvent, length);
		}

		/// <summary>
		/// The writer is disposed at the end of the using statement, which flushes its output into
		/// the StringBuilder before ToString reads the buffer.
		/// </summary>
		public string GetXml(TraceEventXmlWriterSettings settings)
		{
			var buffer = new StringBuilder();
			using (var writer = XmlWriter.Create(buffer, settings.XmlWriterSettings))
				WriteXml(writer, settings);

			return buffer.ToString();
		}

		public string GetXml()
		{
			var settings = new TraceEventXmlWriterSettings();
			var buffer = new StringBuilder();
			using (var writer = XmlWriter.Create(buffer, settings.XmlWriterSettings))
				WriteXml(writer, settings);

			return buffer.ToString();
		}

		/// <summary>
		/// FileMode.Create truncates an existing file, and Encoding.UTF8 makes the StreamWriter
		/// write a byte-order mark before the header row.
		/// </summary>
		public void WriteTabDelimited(string path)
		{
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (var writer = new StreamWriter(stream, Encoding.UTF8))
					WriteTabDelimited(writer);
			}
		}

		/// <summary>
		/// Writes one header line, then one line per event with the columns EventId, DisplayName,
		/// Result, Activity, Context and StateIdentifier. For example, an event with id 7 produces
		/// a line that starts with 7 followed by a tab.
		/// </summary>
		public void WriteTabDelimited(TextWriter writer)
		{
			const string tab = "\t";

			writer.WriteLine(string.Format("EventId{0}DisplayName{0}Result{0}Activity{0}Context{0}StateIdentifier", tab));
			string activityName = null;
			foreach (var evnt in GetTraceEvents())
			{
				// An activity type with no registered name throws, and the lines already written
				// stay in the writer.
				if (!TraceActivityNames.TryGetActivityName(evnt.ActivityType, out activityName))
					throw new RuleException($"Unknown TraceEvent.ActivityType '{evnt.ActivityType}'.");

				writer.WriteLine(string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}", tab, evnt.EventId, evnt.DisplayName, evnt.Result, activityName, evnt.Context, evnt.StateIdentifier));
			}
		}

		public void WriteXml(string path, TraceEventXmlWriterSettings settings)
		{
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var writer = XmlWriter.Create(stream, settings.XmlWriterSettings))
				WriteXml(writer, settings);
		}

		public void WriteXml(string path)
		{
			var settings = new TraceEventXmlWriterSettings();
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (var writer = XmlWriter.Create(stream, settings.XmlWriterSettings))
				WriteXml(writer, settings);
		}

		/// <summary>
		/// Writes one TraceEventCollection root element in the schema namespace with one TraceEvent
		/// child per event; the caller owns the writer and must flush or close it.
		/// </summary>
		public void WriteXml(XmlWriter writer, TraceEventXmlWriterSettings settings)
		{
			const string TraceEventSchemaUri = "http://www.ixbelix.com/XmlSchema/Schema";
			writer.WriteStartElement("TraceEventCollection", TraceEventSchemaUri);

			writer.WriteAttributeString("version", TraceManifest.Version.ToString(3));
			writer.WriteAttributeString("ruleApplication", _ruleAppDef.Name);
			writer.WriteAttributeString("ruleAppId", XmlConvert.ToString(_ruleAppDef.Guid));

			// Uses the same precedence as GetTraceEvents, so the attribute written names the
			// filter that actually selected the events.
			if (_filterPattern != null)
			{
				writer.WriteAttributeString("filter", _filterPattern);
			}
			else if (_sourceDefGuid != Guid.Empty)
			{
				writer.WriteAttributeString("sourceDefId", _sourceDefGuid.ToString());
			}

			string activityName = null;
			foreach (var evnt in GetTraceEvents())
			{
				writer.WriteStartElement("TraceEvent", TraceEventSchemaUri);
				writer.WriteAttributeString("id", XmlConvert.ToString(evnt.EventId));

				// Each settings flag controls one optional attribute; id, name, result, activity
				// and context are always written.
				if (settings.IncludeParentEventId)
					writer.WriteAttributeString("parent", XmlConvert.ToString(evnt.ParentEventId));

				if (settings.IncludeRootFrameId)
					writer.WriteAttributeString("frameId", XmlConvert.ToString(evnt.EventFrameId));

				if (settings.IncludeTimestamp)
					writer.WriteAttributeString("timestamp", XmlConvert.ToString(evnt.Timestamp));

				writer.WriteAttributeString("name", evnt.DisplayName);
				writer.WriteAttributeString("result", evnt.Result);

				if (!TraceActivityNames.TryGetActivityName(evnt.ActivityType, out activityName))
					throw new RuleException($"Unknown TraceEvent.ActivityType '{evnt.ActivityType}'.");

				writer.WriteAttributeString("activity", activityName);
				writer.WriteAttributeString("context", evnt.Context);

				if (settings.IncludeStateId)
					writer.WriteAttributeString("stateId", evnt.StateIdentifier);

				// The count check skips the reader call and never writes an empty Attributes
				// element; the same guard applies to Evaluations below.
				if (settings.IncludeAttributes && evnt.AttributeCount > 0)
				{
					writer.WriteStartElement("Attributes", TraceEventSchemaUri);
					foreach (var attr in _eventReader.GetAttributes(evnt))
					{
						writer.WriteStartElement("Attribute", TraceEventSchemaUri);
						writer.WriteAttributeString("name", attr.Name);
						writer.WriteAttributeString("value", attr.Value);
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}

				if (settings.IncludeEvaluations && evnt.EvaluationCount > 0)
				{
					writer.WriteStartElement("Evaluations", TraceEventSchemaUri);
					foreach (var eval in _eventReader.GetEvaluations(evnt))
					{
						// The frame and the detail are fetched outside the try, so a failure there
						// propagates and ends the write. An exception thrown by the writes inside
						// the try is swallowed, and the loop moves on to the next evaluation.
						var frame = _frameNavigator.GetFrame(eval.RootFrameId);
						var detail = _eventReader.GetEvaluationDetail(eval);
						try
						{
							writer.WriteStartElement("Evaluation", TraceEventSchemaUri);
							writer.WriteAttributeString("name", eval.DisplayName);
							writer.WriteElementString("Value", frame.Result);
							writer.WriteElementString("Source", TraceEventSchemaUri, detail.SourceExpression);
							writer.WriteElementString("Result", TraceEventSchemaUri, detail.ResultExpression);
							writer.WriteEndElement();
						}
						catch { /* ignore */ }
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
	}
}
