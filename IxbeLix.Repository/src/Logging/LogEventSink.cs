/*
 * Forwards each log event to Global.Log, choosing the logging method that matches the event's
 * level and passing the sender and message through unchanged.
 */
using System.Diagnostics;
using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Logging
{
    [global::System.Reflection.Obfuscation]
    internal static class LogEventSink
    {
        [global::System.Reflection.Obfuscation]
        public static void LogEvent_Raised(object sender, LogEventArgs args)
        {
            // Levels not listed here are dropped without a message.
            switch (args.Level)
            {
                // Debug events go to LogDebugMessage; the other four levels each go to the
                // Global.Log method with the matching name.
                case LogLevel.Debug:
                    Global.Log.LogDebugMessage(sender, args.Message);
                    break;
                case LogLevel.Error:
                    Global.Log.LogError(sender, args.Message);
                    break;
                case LogLevel.Fatal:
                    Global.Log.LogFatal(sender, args.Message);
                    break;
                case LogLevel.Info:
                    Global.Log.LogInformation(sender, args.Message);
                    break;
                case LogLevel.Warn:
                    Global.Log.LogWarning(sender, args.Message);
                    break;
            }
        }
    }
}
