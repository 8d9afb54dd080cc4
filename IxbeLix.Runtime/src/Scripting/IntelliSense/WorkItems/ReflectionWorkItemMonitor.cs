/*
 * Signals that a background work item has finished through a ManualResetEvent and exposes that
 * event as an IAsyncResult. Once set, the event stays set, so every waiter is released and
 * IsCompleted, a zero-timeout WaitOne, stays true. CompletedSynchronously is always false and
 * AsyncState is always null.
 */
namespace IxbeLix.Runtime.Scripting.IntelliSense.WorkItems
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    using IxbeLix.Authoring.Threading;
    using IxbeLix.Repository;

    internal class ReflectionWorkItemMonitor : IWorkItemMonitor, IAsyncResult
    {
        public readonly ManualResetEvent Completed = new ManualResetEvent(false);

        public void OnProgressUpdate(object sender, ProgressUpdateEventArgs e)
        {
        }

        public void OnWorkComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            Completed.Set();
        }

        public object AsyncState
        {
            get { return null; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get { return Completed; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return Completed.WaitOne(0); }
        }
    }
}
