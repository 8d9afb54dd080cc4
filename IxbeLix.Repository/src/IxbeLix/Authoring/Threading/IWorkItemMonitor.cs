using System.ComponentModel;

namespace IxbeLix.Authoring.Threading
{
   /// <summary>
   /// Follows a queued work item: its progress reports and its completion.
   /// </summary>
   public interface IWorkItemMonitor
   {
      void OnProgressUpdate(object sender, ProgressUpdateEventArgs e);

      void OnWorkComplete(object sender, RunWorkerCompletedEventArgs e);
   }
}
