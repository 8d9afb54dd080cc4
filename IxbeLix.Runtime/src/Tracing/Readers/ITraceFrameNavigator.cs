/*
 * Declares navigation of a trace frame tree: from the root frame or a frame id down to child
 * frames and named aspects.
 */
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Tracing.Readers
{
	interface ITraceFrameNavigator
	{
		ITraceFrame GetRootFrame();
		ITraceFrame GetFrame(long frameId);
		ITraceFrameCollection GetChildFrames(ITraceFrame frame);
		ITraceAspect GetAspect(ITraceFrame frame, string aspectName);
		ITraceAspectCollection GetAspects(ITraceFrame frame);
	}
}
