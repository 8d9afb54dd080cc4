namespace IxbeLix.Authoring.Threading
{
   /// <summary>
   /// Lets a running work item report its progress to its monitor.
   /// </summary>
   public interface IProgressUpdater
   {
      /// <summary>
      /// Reports the percentage done (null when unknown) and a message.
      /// </summary>
      void UpdateProgress(int? percentageProgress, string message);
   }
}
