using System;

namespace IxbeLix.Authoring.Threading
{
   /// <summary>
   /// Progress of a long running task: the percentage done, when known, and a message.
   /// </summary>
   public class ProgressUpdateEventArgs : EventArgs
   {
      public ProgressUpdateEventArgs(int? percentageProgress, string message)
      {
         PercentageProgress = percentageProgress;
         Message = message;
      }

      /// <summary>
      /// The percentage done, or null when it is not known.
      /// </summary>
      public int? PercentageProgress { get; }

      public string Message { get; }
   }

   public delegate void ProgressUpdateEventHandler(object sender, ProgressUpdateEventArgs e);
}
