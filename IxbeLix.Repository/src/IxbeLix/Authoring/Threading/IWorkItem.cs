using System.ComponentModel;

namespace IxbeLix.Authoring.Threading
{
   /// <summary>
   /// A piece of background work run by the ThreadManager.
   /// </summary>
   public interface IWorkItem
   {
      string TaskName { get; }

      string TaskDescription { get; }

      /// <summary>
      /// Does the work; runs on a worker thread.
      /// </summary>
      void OnExecute(object sender, DoWorkEventArgs e, IProgressUpdater updater);

      /// <summary>
      /// Runs after OnExecute, also when it failed; e tells how the work ended.
      /// </summary>
      void OnCleanup(object sender, RunWorkerCompletedEventArgs e);
   }
}
