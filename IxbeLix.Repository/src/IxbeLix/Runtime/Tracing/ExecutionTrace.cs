/*
 * Gives access to a recorded rule execution: a tree of frames reached from the root or by id, the
 * rule application it ran, an event reader, and XML or export-package output. It is disposable, so
 * callers release it when done.
 */
using IxbeLix.Repository;
using IxbeLix.Runtime.Tracing.Events;
using System;
using System.Xml;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Tracing
{
	public interface IExecutionTrace : IDisposable
	{
		TraceManifest Manifest { get; }

		ITraceFrame GetRootFrame();
		ITraceFrame GetFrame(long frameId);

		string GetXml(TraceFrameXmlWriterSettings settings);
		string GetXml();
		void WriteXml(XmlWriter writer, TraceFrameXmlWriterSettings settings);
		void WriteXml(string path, TraceFrameXmlWriterSettings settings);
		void WriteXml(string path);
		void WriteExportPackage(string path);

		int FrameCount { get; }
		RuleApplicationDef RuleApplicationDef { get; }
		ITraceEventReader EventReader { get; }
	}

	/// <summary>
	/// Tags how a trace string, such as a frame's Result or Value, is read; as a byte enum its
	/// default is Identifier, value 0.
	/// </summary>
	public enum TraceDataType : byte
	{
		Identifier,
		String,
		Integer,
		Decimal,
		Boolean,
		Date,
		DateTime,
		EntityIdentifier,
		ElementIdentifier,
		Name,
		/// <summary>
		/// The traced value was null (or no value was recorded).
		/// </summary>
		Null,
		Unknown
	}
}
