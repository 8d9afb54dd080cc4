using System;
using System.Reflection;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Logging;

namespace IxbeLix.Runtime
{

    /// <summary>
    /// Internal Logger class. 
    /// Typically setup by using the application's config file and add an XML section: &lt;ixbelix&gt; and &lt;common.logging&gt; blocks.
    /// </summary>
    internal static class Logger
    {
        public static readonly Log Log;

        /// <summary>
        /// The log name is taken from the assembly that holds RuleSession, so entries from this
        /// runtime can be told apart from the host application's log.
        /// </summary>
        static Logger()
        {
            // Namespace matches the strong-name of the DLL so it is easy to distinguish IxbeLix.Runtime log from your application's log.
            Log = new Log(typeof(RuleSession).GetTypeInfo().Assembly.GetName().Name);
        }

        public static void LogDebug(Object sender, String message)
        {
            Log.LogDebugMessage(sender, message);
        }

        /// <summary>
        /// Information messages are logged at LogLevel.High; bypassLevelCheck is handed to the log
        /// so the message can be written regardless of the configured level.
        /// </summary>
        public static void LogInformation(Object sender, String message, bool bypassLevelCheck = false)
        {
            Log.LogItem(sender, message, LogLevel.High, bypassLevelCheck);
        }

        public static void LogWarning(Object sender, String message)
        {
            Log.LogWarning(sender, message);
        }

        public static void LogError(object sender, Exception ex)
        {
            Log.LogError(sender, ex);
        }

        public static void LogError(object sender, Exception ex, string ruleApplicationName, string requestId)
        {
            Log.LogError(sender, ex, ruleApplicationName, requestId);
        }

        /// <summary>
        /// These checks mirror the levels used above, so callers can skip building costly messages
        /// when they would not be written.
        /// </summary>
        public static bool InfoLevelLoggingEnabled =>  Log.GroupLogLevel >= LogLevel.High;

        public static bool DebugLevelLoggingEnabled => Log.GroupLogLevel >= LogLevel.Verbose;

    }
}
