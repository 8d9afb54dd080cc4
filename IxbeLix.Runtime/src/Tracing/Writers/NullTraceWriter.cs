/*
 * A do-nothing trace writer that ignores every recording call and then serves itself as an empty
 * execution trace, event reader and event collection. CreateExecutionTrace, EventReader,
 * GetAllEvents and both GetFilteredEvents overloads return this same instance, so a caller walking
 * from writer to trace to events never leaves this object. Counts are zero, frame and
 * evaluation-detail lookups return null, and arrays and enumerations are empty. Export methods
 * still write well-formed output: an XML root element with empty application attributes, or a
 * tab-delimited header row. Manifest, RuleApplicationDef and WriteExportPackage throw
 * NotSupportedException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

using IxbeLix.Authoring;
using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Tracing.Events;
using IxbeLix.Runtime.Tracing.Frames;

using Xml = System.Xml;

namespace IxbeLix.Runtime.Tracing.Writers
{
	internal sealed class NullTraceWriter : ITraceWriter, IDisposable, IExecutionTrace, ITraceEventReader, ITraceEventCollection, IEnumerable<TraceEvent>, IEnumerable
	{
		/// <summary>
		/// The XML root elements and the Frames element are all written in this namespace.
		/// </summary>
		private const string SchemaNamespace = "http://www.ixbelix.com/XmlSchema/Schema";

		/// <summary>
		/// Assigned once by the static constructor; the private constructor leaves this as the only
		/// instance the class creates.
		/// </summary>
		public static ITraceWriter Instance;

		/// <summary>
		/// Zero-length arrays are built once and returned on every call, so no call allocates, and
		/// sharing them is harmless because they have no elements to change.
		/// </summary>
		private readonly TraceEvent[] _emptyEvents;
		private readonly TraceEventAttribute[] _emptyAttributes;
		private readonly TraceEventEvaluation[] _emptyEvaluations;

		static NullTraceWriter()
		{
			Instance = new NullTraceWriter();
		}

		private NullTraceWriter()
		{
			_emptyEvents = new TraceEvent[0];
			_emptyAttributes = new TraceEventAttribute[0];
			_emptyEvaluations = new TraceEventEvaluation[0];
		}

		/// <summary>
		/// Nothing is held open, so disposal has no work to do.
		/// </summary>
		void IDisposable.Dispose()
		{
		}

		/// <summary>
		/// Arguments are neither checked nor stored, and the cancellation token is never observed.
		/// </summary>
		void ITraceWriter.BeginTrace(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, CancellationToken cancelToken)
		{
		}

		void ITraceWriter.EndTrace(DateTime timestamp)
		{
		}

		void ITraceWriter.BeginFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId, int infoId)
		{
		}

		void ITraceWriter.EndFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId)
		{
		}

		void ITraceWriter.RecordAspect(DateTime timestamp, long frameId, string name, string value, TraceDataType dataType)
		{
		}

		void ITraceWriter.Close(bool isDisposing)
		{
		}

		int ITraceWriter.FrameCount
		{
			// Stays 0 however many BeginFrame calls were made.
			get { return 0; }
		}

		IExecutionTrace ITraceWriter.CreateExecutionTrace()
		{
			// The writer itself is the trace, so repeated calls return the same object.
			return this;
		}

		event ProgressUpdateEventHandler ITraceWriter.ProgressUpdated
		{
			// Handlers are dropped instead of stored, so progress is never raised and subscribers
			// are not kept alive by this object.
			add { }
			remove { }
		}

		ITraceEventReader IExecutionTrace.EventReader
		{
			get { return this; }
		}

		int IExecutionTrace.FrameCount
		{
			get { return 0; }
		}

		ITraceFrame IExecutionTrace.GetFrame(long frameId)
		{
			// Null for any frameId, so callers must check before using the frame.
			return null;
		}

		ITraceFrame IExecutionTrace.GetRootFrame()
		{
			return null;
		}

		string IExecutionTrace.GetXml()
		{
			return ((IExecutionTrace)this).GetXml(new TraceFrameXmlWriterSettings());
		}

		string IExecutionTrace.GetXml(TraceFrameXmlWriterSettings settings)
		{
			StringBuilder builder = new StringBuilder();
			// Disposing the writer before ToString flushes buffered output into the builder;
			// reading inside the using block could return incomplete text.
			using (Xml.XmlWriter writer = Xml.XmlWriter.Create(builder, settings.XmlWriterSettings))
			{
				((IExecutionTrace)this).WriteXml(writer, settings);
			}
			return builder.ToString();
		}

		TraceManifest IExecutionTrace.Manifest
		{
			// An empty trace has no manifest or rule application to hand out, so these throw
			// instead of returning null.
			get { throw new NotSupportedException(); }
		}

		RuleApplicationDef IExecutionTrace.RuleApplicationDef
		{
			get { throw new NotSupportedException(); }
		}

		void IExecutionTrace.WriteExportPackage(string path)
		{
			throw new NotSupportedException();
		}

		void IExecutionTrace.WriteXml(string path)
		{
			((IExecutionTrace)this).WriteXml(path, new TraceFrameXmlWriterSettings());
		}

		void IExecutionTrace.WriteXml(string path, TraceFrameXmlWriterSettings settings)
		{
			// FileMode.Create truncates an existing file, and FileShare.None blocks other access
			// until the stream closes.
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (Xml.XmlWriter writer = Xml.XmlWriter.Create(stream, settings.XmlWriterSettings))
			{
				((IExecutionTrace)this).WriteXml(writer, settings);
			}
		}

		void IExecutionTrace.WriteXml(Xml.XmlWriter writer, TraceFrameXmlWriterSettings settings)
		{
			writer.WriteStartElement("IxbeLixTrace", SchemaNamespace);
			writer.WriteAttributeString("version", TraceFrameXmlWriterSettings.IxbeLixTraceFrameXmlVersion.ToString());
			writer.WriteAttributeString("ruleApplication", string.Empty);
			writer.WriteAttributeString("ruleAppId", Xml.XmlConvert.ToString(Guid.Empty));
			// Frames is written with no children, so readers expecting that element still find it.
			writer.WriteElementString("Frames", SchemaNamespace, string.Empty);
			writer.WriteEndElement();
		}

		int ITraceEventReader.EventCount
		{
			get { return 0; }
		}

		ITraceEventCollection ITraceEventReader.GetAllEvents()
		{
			return this;
		}

		TraceEventAttribute[] ITraceEventReader.GetAttributes(TraceEvent traceEvent)
		{
			// The same shared empty array comes back for any traceEvent, null included.
			return _emptyAttributes;
		}

		TraceEventEvaluationDetail ITraceEventReader.GetEvaluationDetail(TraceEventEvaluation evaluation)
		{
			return null;
		}

		TraceEventEvaluation[] ITraceEventReader.GetEvaluations(TraceEvent traceEvent)
		{
			return _emptyEvaluations;
		}

		ITraceEventCollection ITraceEventReader.GetFilteredEvents(Guid sourceDefId)
		{
			// There is nothing to filter out, so the unfiltered empty collection is returned.
			return this;
		}

		ITraceEventCollection ITraceEventReader.GetFilteredEvents(string filterPattern)
		{
			return this;
		}

		int ITraceEventCollection.EventCount
		{
			get { return 0; }
		}

		IEnumerable<TraceEvent> ITraceEventCollection.GetEventPage(int startEvent, int length)
		{
			// yield break makes this an iterator, so startEvent and length are never checked and
			// the sequence is always empty.
			yield break;
		}

		string ITraceEventCollection.GetXml()
		{
			return ((ITraceEventCollection)this).GetXml(new TraceEventXmlWriterSettings());
		}

		string ITraceEventCollection.GetXml(TraceEventXmlWriterSettings settings)
		{
			StringBuilder builder = new StringBuilder();
			using (Xml.XmlWriter writer = Xml.XmlWriter.Create(builder, settings.XmlWriterSettings))
			{
				((ITraceEventCollection)this).WriteXml(writer, settings);
			}
			return builder.ToString();
		}

		void ITraceEventCollection.WriteTabDelimited(string path)
		{
			// Encoding.UTF8 makes the StreamWriter emit a byte order mark at the start of the
			// file.
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (StreamWriter writer = new StreamWriter(stream, Encoding.UTF8))
			{
				((ITraceEventCollection)this).WriteTabDelimited(writer);
			}
		}

		void ITraceEventCollection.WriteTabDelimited(TextWriter writer)
		{
			// Only the header row is written: six column names separated by tabs, ending with a
			// line terminator.
			writer.WriteLine(string.Format("EventId{0}DisplayName{0}Result{0}Activity{0}Context{0}StateIdentifier", "\t"));
		}

		void ITraceEventCollection.WriteXml(string path)
		{
			((ITraceEventCollection)this).WriteXml(path, new TraceEventXmlWriterSettings());
		}

		void ITraceEventCollection.WriteXml(string path, TraceEventXmlWriterSettings settings)
		{
			using (Stream stream = File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None))
			using (Xml.XmlWriter writer = Xml.XmlWriter.Create(stream, settings.XmlWriterSettings))
			{
				((ITraceEventCollection)this).WriteXml(writer, settings);
			}
		}

		void ITraceEventCollection.WriteXml(Xml.XmlWriter writer, TraceEventXmlWriterSettings settings)
		{
			writer.WriteStartElement("TraceEventCollection", SchemaNamespace);
			writer.WriteAttributeString("version", TraceManifest.Version.ToString(3));
			writer.WriteAttributeString("ruleApplication", string.Empty);
			writer.WriteAttributeString("ruleAppId", Xml.XmlConvert.ToString(Guid.Empty));
			// Unlike the frame form, no child element is written, leaving the collection root
			// empty.
			writer.WriteEndElement();
		}

		IEnumerator<TraceEvent> IEnumerable<TraceEvent>.GetEnumerator()
		{
			// The cast selects the generic enumerator; the array's own GetEnumerator, used below,
			// is non-generic.
			return ((IEnumerable<TraceEvent>)_emptyEvents).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _emptyEvents.GetEnumerator();
		}
	}
}
