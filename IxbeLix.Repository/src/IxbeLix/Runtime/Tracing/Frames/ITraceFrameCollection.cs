using System.Collections.Generic;

namespace IxbeLix.Runtime.Tracing.Frames
{
    /// <summary>
    /// The child frames of a trace frame, in trace order; a frame can also be looked up by its
    /// id.
    /// </summary>
    public interface ITraceFrameCollection : IList<ITraceFrame>
    {
        ITraceFrame this[long frameId] { get; }
    }
}
