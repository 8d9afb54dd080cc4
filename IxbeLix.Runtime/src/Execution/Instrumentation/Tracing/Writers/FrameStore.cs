/*
 * Keeps trace frames indexed by id, lists each parent's children in arrival order, and keeps the
 * aspects recorded for each frame id. All three maps are concurrent collections, so several
 * threads can store frames and aspects while others read. A lookup of an unknown id returns a
 * shared empty array, not null.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using IxbeLix.Runtime.Tracing.Frames;

namespace IxbeLix.Runtime.Execution.Instrumentation.Tracing.Writers
{
    internal sealed class FrameStore : IFrameStore
    {
        /// <summary>
        /// These are shared zero-length arrays, returned for ids that have no children or no
        /// aspects, so callers can enumerate the result without a null check.
        /// </summary>
        private static readonly IEnumerable<V4TraceFrame> _emptyFrames;
        private static readonly IEnumerable<ITraceAspect> _emptyAspects;

        private readonly ConcurrentDictionary<long, V4TraceFrame> _frames;
        private readonly ConcurrentDictionary<long, ConcurrentQueue<V4TraceFrame>> _childFrames;
        private readonly ConcurrentDictionary<long, ConcurrentQueue<ITraceAspect>> _aspects;

        static FrameStore()
        {
            _emptyFrames = new V4TraceFrame[0];
            _emptyAspects = new ITraceAspect[0];
        }

        public FrameStore()
        {
            _aspects = new ConcurrentDictionary<long, ConcurrentQueue<ITraceAspect>>();
            _frames = new ConcurrentDictionary<long, V4TraceFrame>();
            _childFrames = new ConcurrentDictionary<long, ConcurrentQueue<V4TraceFrame>>();
        }

        public void StoreFrame(V4TraceFrame frame)
        {
            // A second frame with the same FrameId replaces the first here, but it is still added
            // again to its parent's child queue.
            _frames[frame.FrameId] = frame;
            // The first child seen for a parent creates a queue that already holds that child.
            // Each later child is enqueued, which keeps the order in which the children were
            // stored.
            _childFrames.AddOrUpdate(frame.ParentFrameId, (frameId) =>
            {
                return new ConcurrentQueue<V4TraceFrame>(new V4TraceFrame[] { frame });
            }, (frameId, existingList) =>
            {
                existingList.Enqueue(frame);
                return existingList;
            });
        }

        public void StoreAspect(ITraceAspect aspect, long frameId)
        {
            _aspects.AddOrUpdate(frameId, (id) =>
            {
                return new ConcurrentQueue<ITraceAspect>(new ITraceAspect[] { aspect });
            }, (id, existingList) =>
            {
                existingList.Enqueue(aspect);
                return existingList;
            });
        }

        public bool TryGetFrame(long frameId, out V4TraceFrame frame)
        {
            return _frames.TryGetValue(frameId, out frame);
        }

        public IEnumerable<V4TraceFrame> GetChildFrames(long parentFrameId)
        {
            ConcurrentQueue<V4TraceFrame> frames;

            if (!_childFrames.TryGetValue(parentFrameId, out frames))
            {
                return _emptyFrames;
            }

            // This is the live queue, not a copy. Enumerating a ConcurrentQueue walks a snapshot
            // taken at that moment, so frames stored later do not appear in an enumeration already
            // under way.
            return frames;
        }

        public IEnumerable<ITraceAspect> GetAspects(long frameId)
        {
            ConcurrentQueue<ITraceAspect> aspects;

            if (!_aspects.TryGetValue(frameId, out aspects))
            {
                return _emptyAspects;
            }

            return aspects;
        }
    }
}
