using System.Diagnostics;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Global;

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
                case LogLevel.Debug:
                    Log.LogDebugMessage(sender, args.Message);
                    break;
                case LogLevel.Error:
                    Log.LogError(sender, args.Message);
                    break;
                case LogLevel.Fatal:
                    Log.LogFatal(sender, args.Message);
                    break;
                case LogLevel.Info:
                    Log.LogInformation(sender, args.Message);
                    break;
                case LogLevel.Warn:
                    Log.LogWarning(sender, args.Message);
                    break;
            }
        }
    }
}
