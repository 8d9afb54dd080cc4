/*
 * Stores trace frames and their aspects by frame id, and looks up a frame, its child frames by
 * parent id, or its aspects.
 */
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Execution.Instrumentation.Tracing.Writers
{
	internal interface IFrameStore
	{
		void StoreFrame(V4TraceFrame frame);
		void StoreAspect(ITraceAspect aspect, long frameId);

		bool TryGetFrame(long frameId, out V4TraceFrame frame);

		IEnumerable<V4TraceFrame> GetChildFrames(long parentFrameId);

		IEnumerable<ITraceAspect> GetAspects(long frameId);
	}
}
