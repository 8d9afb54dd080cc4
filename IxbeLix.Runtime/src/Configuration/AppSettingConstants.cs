/*
 * Holds the appSettings key names the runtime reads for rule engine, catalog, data query cache and
 * database command options. It also has three helpers that read a key from
 * ConfigurationManager.AppSettings and parse it as an int, a TimeSpan or a bool. A helper returns
 * false when the setting is missing, empty or whitespace, because it then parses null, which fails
 * and leaves the out value at its default. Otherwise the helper returns whatever the type's
 * TryParse gives for the raw text. The catalog config element tries the appSetting first and falls
 * back to its own configuration attribute only when a helper returns false.
 */
using System;
using System.Configuration;

namespace IxbeLix.Runtime.Configuration
{
    internal static class AppSettingConstants
    {
        internal const string CompiledApplicationCacheDepthAppSettingKey = "ixbelix:runtime:ruleEngine:compiledApplicationCacheDepth";

        // used for telling the rule engine how long it should try and lock the compiler while attempting to compile a rule application binary.
        internal const string CompileLockAcquisitionTimeout = "ixbelix:runtime:ruleEngine:compileLockAcquisitionTimeout";

        internal const string CaptureLockOwnerStackTrace = "ixbelix:runtime:ruleEngine:captureLockOwnerStackTrace";

        internal const string EnableBackgroundCompilation = "ixbelix:runtime:ruleEngine:enableBackgroundCompilation";

        internal const string MetricLoggerAssemblyName = "ixbelix:runtime:ruleEngine:metricLoggerAssemblyName";
        internal const string MetricLoggerTypeName = "ixbelix:runtime:ruleEngine:metricLoggerTypeName";
        internal const string MetricLoggerServiceName = "ixbelix:runtime:ruleEngine:metricLoggerServiceName";
        
        internal const string RuleExecutionLogSinkAssemblyName = "ixbelix:runtime:ruleEngine:ruleExecutionLogSinkAssemblyName";
        internal const string RuleExecutionLogSinkTypeName = "ixbelix:runtime:ruleEngine:ruleExecutionLogSinkTypeName";
        internal const string RuleExecutionLogSinkServiceName = "ixbelix:runtime:ruleEngine:ruleExecutionLogSinkServiceName";

        //Catalog settings
        internal const string RefreshInterval = "ixbelix:runtime:catalogRuleApplication:refreshInterval";
        internal const string ConnectionTimeout = "ixbelix:runtime:catalogRuleApplication:connectionTimeout";
        internal const string EnableCatalogBackgroundCompilation = "ixbelix:runtime:catalogRuleApplication:enableBackgroundCompilation";

        //Data Query Cache Settings
        internal const string CacheMemoryLimitMegabytes = "ixbelix:runtime:dataQueryCache:cacheMemoryLimitMegabytes";
        internal const string PhysicalMemoryLimitPercentage = "ixbelix:runtime:dataQueryCache:physicalMemoryLimitPercentage";
        internal const string PollingInterval = "ixbelix:runtime:dataQueryCache:pollingInterval";

        //Command Timeout
        internal const string DbCommandTimeout = "ixbelix:runtime:dbCommand:dbCommandTimeout";

        /// <summary>
        /// A missing or blank key returns false with value 0. For example "15" gives true and 15,
        /// while "abc" gives false and 0.
        /// </summary>
        internal static bool TryGetIntSetting(string appSettingName, out int value)
        {
            // The setting is looked up twice: once for the blank check and once for the text that
            // is parsed.
            return !String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[appSettingName]) 
                ? Int32.TryParse(ConfigurationManager.AppSettings[appSettingName], out value) 
                : Int32.TryParse(null, out value);
        }

        /// <summary>
        /// Text such as "00:00:30" parses to 30 seconds. A missing or blank key, or text that does
        /// not parse, returns false with TimeSpan.Zero.
        /// </summary>
        internal static bool TryGetTimeSpanSetting(string appSettingName, out TimeSpan interval) {
            return !String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[appSettingName])
                ? TimeSpan.TryParse(ConfigurationManager.AppSettings[appSettingName], out interval)
                : TimeSpan.TryParse(null, out interval);
        }

        /// <summary>
        /// Boolean.TryParse accepts "true" or "false" in any letter case, with surrounding
        /// whitespace allowed. Anything else, or a blank key, returns false with result set to
        /// false.
        /// </summary>
        internal static bool TryGetBoolSetting(string appSettingName, out bool result)
        {
            return !String.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[appSettingName])
                ? Boolean.TryParse(ConfigurationManager.AppSettings[appSettingName], out result)
                : Boolean.TryParse(null, out result);
        }
    }
}
