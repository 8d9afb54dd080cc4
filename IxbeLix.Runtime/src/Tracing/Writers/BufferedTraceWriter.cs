/*
 * Decouples trace producers from a wrapped ITraceWriter. Each trace call is stored as a message
 * object in a bounded BlockingCollection, and a background task replays the messages in order.
 * BeginTrace must come first: it starts the consumer task and enqueues the begin message. Later
 * BeginFrame, RecordAspect and EndTrace calls are queued behind it, while EndFrame records
 * nothing. The consumer stops when the queue is marked complete (by the replayed end message or by
 * WaitForTraceQueueToEmpty) or when the cancellation token fires. CreateExecutionTrace drains the
 * queue, then asks the wrapped writer to build the trace, relaying its progress.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using IxbeLix.Authoring.Threading;
using IxbeLix.Common.Instrumentation;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

#endregion

namespace IxbeLix.Runtime.Tracing.Writers
{
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    internal sealed class BufferedTraceWriter : ITraceWriter, IDisposable
    {
        /// <summary>
        /// A capacity in messages; the constructor takes its bound from the caller, not from this
        /// constant.
        /// </summary>
        public const int MAX_RULE_TRACING_BUFFER_SIZE_DEFAULT = 5000000;

        /// <summary>
        /// Bounded, so Add blocks once the queue is full until the consumer catches up, which
        /// throttles producers instead of growing memory.
        /// </summary>
        private readonly BlockingCollection<ITraceMessage> _queue;
        private readonly ITraceWriter _writer;

        /// <summary>
        /// Set by BeginTrace; cancelling it makes GetConsumingEnumerable throw, which ends the
        /// consumer loop.
        /// </summary>
        private CancellationToken _cancelToken;
        private Task _dequeueTask;
        /// <summary>
        /// Changed with Interlocked because BeginFrame may be called from several threads; it
        /// counts frames queued, not frames already written.
        /// </summary>
        private int _frameCount;

        /// <summary>
        /// Each message captures one call's arguments and replays it on the wrapped writer; the
        /// queue is passed in so a message can close it.
        /// </summary>
        private interface ITraceMessage
        {
            void Write(ITraceWriter writer, BlockingCollection<ITraceMessage> queue);
        }

        private void DequeueTraceMessages()
        {
            try
            {
                // Blocks while the queue is empty and ends once adding is complete and every
                // remaining message has been taken.
                foreach (var message in _queue.GetConsumingEnumerable(_cancelToken))
                {
                    // Any exception thrown by the wrapped writer also lands in the catch below and
                    // silently ends the consumer.
                    message.Write(_writer, _queue);
                }
            }
            catch (Exception)
            {
                // ignore; user canceled execution trace
            }
        }

        private void UpdateProgress(int percentageProgress, string message)
        {
            // Copied to a local so an unsubscribe on another thread between the null check and the
            // call cannot leave a null delegate.
            var progressUpdated = ProgressUpdated;
            if (progressUpdated != null)
            {
                progressUpdated(this, new ProgressUpdateEventArgs(percentageProgress, message));
            }
        }

        public void Dispose()
        {
            // Drains pending messages and closes the wrapped writer with isDisposing true before
            // disposing it.
            WaitForTraceQueueToEmpty(true);
            _writer.Dispose();
        }

        public BufferedTraceWriter(ITraceWriter writer, int maxBufferSize)
        {
            _writer = writer;
            // BlockingCollection rejects a capacity below 1 with ArgumentOutOfRangeException.
            _queue = new BlockingCollection<ITraceMessage>(maxBufferSize);
        }

        public void WaitForTraceQueueToEmpty(bool isDisposing)
        {
            // Does nothing if BeginTrace was never called or the queue was already drained.
            if (_dequeueTask != null)
            {
                // After this, further Add calls throw InvalidOperationException; the consumer
                // keeps going until the queue is empty.
                _queue.CompleteAdding();
                try
                {
                    _dequeueTask.Wait();
                }
                catch (AggregateException)
                {
                    // ignore; user canceled execution trace
                }
                // Clearing the task makes repeat calls no-ops, so the wrapped writer is closed
                // once per trace.
                _dequeueTask = null;
                _writer.Close(isDisposing);
            }
        }

        public void BeginTrace(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, CancellationToken cancelToken)
        {
            _cancelToken = cancelToken;
            // The consumer starts before the begin message is enqueued, and that message is first
            // in the queue, so the wrapped writer sees BeginTrace before anything else.
            _dequeueTask = Task.Factory.StartNew(DequeueTraceMessages);
            _queue.Add(new BeginTraceMessage(timestamp, resolver, sessionId, includeSuperfluousTraceEvents, cancelToken));
        }

        public void EndTrace(DateTime timestamp)
        {
            _queue.Add(new EndTraceMessage(timestamp));
        }

        public void BeginFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId, int infoId)
        {
            _queue.Add(new BeginFrameMessage(timestamp, type, frameId, parentFrameId, containerId, infoId));
            // Incremented only after Add returns, so a blocked or failed enqueue is not counted.
            Interlocked.Increment(ref _frameCount);
        }

        public void EndFrame(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId)
        {
            // This information isn't necessary when writing to disk;
            // it can be used to automatically clean up frames that might
            // have been left over from forced abends (e.g. process abort).
        }

        public void RecordAspect(DateTime timestamp, long frameId, string name, string value, TraceDataType dataType)
        {
            _queue.Add(new RecordAspectMessage(timestamp, frameId, name, value, dataType));
        }

        public void Close(bool isDisposing)
        {
            _writer.Close(isDisposing);
        }

        public int FrameCount
        {
            get { return _frameCount; }
        }

        public IExecutionTrace CreateExecutionTrace()
        {
            // First phase: while the queue drains, the wrapped writer's progress is forwarded
            // unchanged, with a null percentage treated as 0.
            ProgressUpdateEventHandler progressHandler = (s, args) => UpdateProgress(args.PercentageProgress ?? 0, args.Message);
            _writer.ProgressUpdated += progressHandler;
            try
            {
                WaitForTraceQueueToEmpty(false);
            }
            finally
            {
                _writer.ProgressUpdated -= progressHandler;
            }
            // Second phase maps 0–100 onto 50–100 with integer division, e.g. 45 becomes 50 + 22 =
            // 72.
            progressHandler = (s, args) => UpdateProgress(50 + ((args.PercentageProgress ?? 0) / 2), args.Message);
            _writer.ProgressUpdated += progressHandler;
            try
            {
                // Runs only after the queue is drained and the wrapped writer is closed, so the
                // trace is built from every queued message.
                return _writer.CreateExecutionTrace();
            }
            finally
            {
                _writer.ProgressUpdated -= progressHandler;
            }
        }

        /// <summary>
        /// Raised with this instance as sender, from whichever thread the wrapped writer reports
        /// progress on.
        /// </summary>
        public event ProgressUpdateEventHandler ProgressUpdated;

        #region Nested type: BeginTraceMessage

        private sealed class BeginTraceMessage : ITraceMessage
        {
            private readonly DateTime _timestamp;
            private readonly IInfoResolver _resolver;
            private readonly Guid _sessionId;
            private readonly bool _includeSuperfluousTraceEvents;
            private readonly CancellationToken _cancelToken;

            public BeginTraceMessage(DateTime timestamp, IInfoResolver resolver, Guid sessionId, bool includeSuperfluousTraceEvents, CancellationToken cancelToken)
            {
                _timestamp = timestamp;
                _resolver = resolver;
                _sessionId = sessionId;
                _includeSuperfluousTraceEvents = includeSuperfluousTraceEvents;
                _cancelToken = cancelToken;
            }

            void ITraceMessage.Write(ITraceWriter writer, BlockingCollection<ITraceMessage> queue)
            {
                // Replays with the token captured at BeginTrace, so the wrapped writer observes
                // the same cancellation as the consumer.
                writer.BeginTrace(_timestamp, _resolver, _sessionId, _includeSuperfluousTraceEvents, _cancelToken);
            }
        }

        #endregion

        #region Nested type: EndTraceMessage

        private sealed class EndTraceMessage : ITraceMessage
        {
            private readonly DateTime _timestamp;

            public EndTraceMessage(DateTime timestamp)
            {
                _timestamp = timestamp;
            }

            void ITraceMessage.Write(ITraceWriter writer, BlockingCollection<ITraceMessage> queue)
            {
                writer.EndTrace(_timestamp);
                // Completing the queue right after EndTrace lets the consumer loop finish once
                // this message is processed; producer calls that arrive later throw.
                queue.CompleteAdding();
            }
        }

        #endregion

        #region Nested type: BeginFrameMessage

        private sealed class BeginFrameMessage : ITraceMessage
        {
            private readonly DateTime _timestamp;
            private readonly InstrumentationType _type;
            private readonly long _frameId;
            private readonly long _parentFrameId;
            private readonly Guid _containerId;
            private readonly int _infoId;

            public BeginFrameMessage(DateTime timestamp, InstrumentationType type, long frameId, long parentFrameId, Guid containerId, int infoId)
            {
                _timestamp = timestamp;
                _type = type;
                _frameId = frameId;
                _parentFrameId = parentFrameId;
                _containerId = containerId;
                _infoId = infoId;
            }

            void ITraceMessage.Write(ITraceWriter writer, BlockingCollection<ITraceMessage> queue)
            {
                // Frame arguments are passed through unchanged, in the order they were enqueued.
                writer.BeginFrame(_timestamp, _type, _frameId, _parentFrameId, _containerId, _infoId);
            }
        }

        #endregion

        #region Nested type: RecordAspectMessage

        private sealed class RecordAspectMessage : ITraceMessage
        {
            private readonly DateTime _timestamp;
            private readonly long _frameId;
            private readonly string _name;
            private readonly string _value;
            private readonly TraceDataType _type;

            public RecordAspectMessage(DateTime timestamp, long frameId, string name, string value, TraceDataType type)
            {
                _timestamp = timestamp;
                _frameId = frameId;
                _name = name;
                _value = value;
                _type = type;
            }

            void ITraceMessage.Write(ITraceWriter writer, BlockingCollection<ITraceMessage> queue)
            {
                // Name, value and data type are forwarded as captured, so the value string is
                // written as given.
                writer.RecordAspect(_timestamp, _frameId, _name, _value, _type);
            }
        }

        #endregion
    }
}
