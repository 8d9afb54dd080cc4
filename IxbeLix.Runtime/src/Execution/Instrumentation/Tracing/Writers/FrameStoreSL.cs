#if !NETCORE
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Execution.Instrumentation.Tracing.Writers
{
    internal sealed class FrameStoreSL : IFrameStore
    {
        private readonly Dictionary<long, V4TraceFrame> _frames;
        private readonly Dictionary<long, List<V4TraceFrame>> _childFrames;
        private readonly Dictionary<long, List<ITraceAspect>> _aspects;

        public FrameStoreSL()
        {
            _frames = new Dictionary<long, V4TraceFrame>();
            _childFrames = new Dictionary<long, List<V4TraceFrame>>();
            _aspects = new Dictionary<long, List<ITraceAspect>>();
        }

        void IFrameStore.StoreFrame(V4TraceFrame frame)
        {
            lock (_frames)
            {
                _frames[frame.FrameId] = frame;

                List<V4TraceFrame> childFrames;

                if (!_childFrames.TryGetValue(frame.ParentFrameId, out childFrames))
                {
                    childFrames = new List<V4TraceFrame>();
                    _childFrames[frame.ParentFrameId] = childFrames;
                }

                childFrames.Add(frame);
            }
        }

        void IFrameStore.StoreAspect(ITraceAspect aspect, long frameId)
        {
            lock(_aspects)
            {
                List<ITraceAspect> existing;

                if (!_aspects.TryGetValue(frameId, out existing))
                {
                    existing = new List<ITraceAspect>();
                    _aspects[frameId] = existing;
                }

                existing.Add(aspect);
            }
        }

        bool IFrameStore.TryGetFrame(long frameId, out V4TraceFrame frame)
        {
            lock (_frames)
            {
                return _frames.TryGetValue(frameId, out frame);
            }
        }

        IEnumerable<V4TraceFrame> IFrameStore.GetChildFrames(long parentFrameId)
        {
            lock (_frames)
            {
                List<V4TraceFrame> frames;

                if (!_childFrames.TryGetValue(parentFrameId, out frames))
                {
                    yield break;
                }

                foreach (V4TraceFrame frame in frames)
                {
                    yield return frame;
                }
            }
        }

        IEnumerable<ITraceAspect> IFrameStore.GetAspects(long frameId)
        {
            lock (_aspects)
            {
                List<ITraceAspect> aspects;

                if (!_aspects.TryGetValue(frameId, out aspects))
                {
                    yield break;
                }

                foreach (ITraceAspect aspect in aspects)
                {
                    yield return aspect;
                }
            }
        }
    }
}
#endif
