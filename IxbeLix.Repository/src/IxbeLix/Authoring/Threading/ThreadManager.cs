using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace IxbeLix.Authoring.Threading
{
   /// <summary>
   /// Runs queued work items on thread pool threads and brings results back to the thread that
   /// queued the work. The synchronization context of the queuing thread (a UI thread, say) is
   /// kept; MarshalDelegate posts to it from other threads, and calls directly when there is none
   /// or when already on that thread.
   /// </summary>
   public static class ThreadManager
   {
      private static readonly object _lock = new object();
      private static readonly Queue<KeyValuePair<IWorkItem, IWorkItemMonitor>> _queue = new Queue<KeyValuePair<IWorkItem, IWorkItemMonitor>>();
      private static SynchronizationContext _context;
      private static int _contextThreadId;

      public static void QueueWorkItem(IWorkItem workItem)
      {
         QueueWorkItem(workItem, null);
      }

      /// <summary>
      /// Queues the work item; it runs at the next ProcessQueue. The monitor may be null.
      /// </summary>
      public static void QueueWorkItem(IWorkItem workItem, IWorkItemMonitor monitor)
      {
         if (workItem == null)
            throw new ArgumentNullException("workItem");

         lock (_lock)
         {
            CaptureContext();
            _queue.Enqueue(new KeyValuePair<IWorkItem, IWorkItemMonitor>(workItem, monitor));
         }
      }

      /// <summary>
      /// Starts every queued work item on its own thread pool thread.
      /// </summary>
      public static void ProcessQueue()
      {
         var items = new List<KeyValuePair<IWorkItem, IWorkItemMonitor>>();
         lock (_lock)
         {
            while (_queue.Count > 0)
               items.Add(_queue.Dequeue());
         }

         foreach (var item in items)
         {
            var work = item;
            ThreadPool.QueueUserWorkItem(state => Run(work.Key, work.Value));
         }
      }

      /// <summary>
      /// Calls the delegate with the arguments on the thread that queued work, or directly when
      /// there is no such thread or the caller is on it.
      /// </summary>
      public static void MarshalDelegate(Delegate method, params object[] args)
      {
         if (method == null)
            return;

         SynchronizationContext context;
         int contextThreadId;
         lock (_lock)
         {
            context = _context;
            contextThreadId = _contextThreadId;
         }

         if (context == null || contextThreadId == Thread.CurrentThread.ManagedThreadId)
            method.DynamicInvoke(args);
         else
            context.Post(state => method.DynamicInvoke(args), null);
      }

      private static void CaptureContext()
      {
         var current = SynchronizationContext.Current;
         if (current != null)
         {
            _context = current;
            _contextThreadId = Thread.CurrentThread.ManagedThreadId;
         }
      }

      /// <summary>
      /// Runs one work item. Its cleanup and the monitor's completion run on the same worker
      /// thread, so a caller waiting for completion on the queuing thread cannot block them.
      /// </summary>
      private static void Run(IWorkItem workItem, IWorkItemMonitor monitor)
      {
         var doWorkArgs = new DoWorkEventArgs(workItem.TaskName);
         Exception error = null;
         try
         {
            workItem.OnExecute(workItem, doWorkArgs, new ProgressUpdater(workItem, monitor));
         }
         catch (Exception e)
         {
            error = e;
         }

         var completedArgs = new RunWorkerCompletedEventArgs(error == null ? doWorkArgs.Result : null, error, doWorkArgs.Cancel);
         try
         {
            workItem.OnCleanup(workItem, completedArgs);
         }
         finally
         {
            if (monitor != null)
               monitor.OnWorkComplete(workItem, completedArgs);
         }
      }

      private sealed class ProgressUpdater : IProgressUpdater
      {
         private readonly IWorkItem _workItem;
         private readonly IWorkItemMonitor _monitor;

         public ProgressUpdater(IWorkItem workItem, IWorkItemMonitor monitor)
         {
            _workItem = workItem;
            _monitor = monitor;
         }

         public void UpdateProgress(int? percentageProgress, string message)
         {
            if (_monitor != null)
               _monitor.OnProgressUpdate(_workItem, new ProgressUpdateEventArgs(percentageProgress, message));
         }
      }
   }
}
