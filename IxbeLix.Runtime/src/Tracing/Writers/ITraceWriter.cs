/*
 * Declares a disposable trace writer. BeginTrace opens a trace and EndTrace closes it. In between,
 * frames begin and end by id along with their parent's id, and aspects are recorded against a
 * frame id. CreateExecutionTrace builds the result, and progress is reported through an event.
 */
using System;
using System.Threading;
using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Tracing.Writers
{
	interface ITraceWriter : IDisposable
	{
		/// <summary>
		/// Also takes a resolver, a session id, a flag for superfluous events and a cancellation
		/// token for the write.
		/// </summary>
		void BeginTrace(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, CancellationToken cancelToken);
		void EndTrace(DateTime timestamp);
		void BeginFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId, int infoId);
		void EndFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId);
		void RecordAspect(DateTime timestamp, long frameId, string name, string value, TraceDataType dataType);
		void Close(bool isDisposing);
		int FrameCount { get; }
		IExecutionTrace CreateExecutionTrace();
		event ProgressUpdateEventHandler ProgressUpdated;
	}
}
