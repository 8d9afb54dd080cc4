/*
 * Static facade over the loaded runtime configuration section. Each property reads or writes
 * through RuntimeConfigSectionHandler.Config on every call, so app-setting overrides applied
 * inside the config elements show up on each read. Several settings are get-only here, and one is
 * a fixed constant.
 */
#region Using Directives

using System;

#endregion

namespace IxbeLix.Runtime.Configuration
{
	/// <summary>
	/// This class provides an internal abstraction layer between the public RuntimeConfigSectionHandler
	/// and the rest of the runtime portions of the product.  This allows us to reorganize and change how
	/// we store and retrieve configuration settings without touching code everywhere else.
	/// </summary>
	internal static class RuntimeConfig
	{
		/// <summary>
		/// Compile-time constant: it ignores the rule engine element's captureLockOwnerStackTrace
		/// attribute and app setting, and its value is baked into callers when they compile.
		/// </summary>
		public const bool CaptureLockOwnerStackTrace = false;

		public static int DbCommandTimeout
		{
			get { return RuntimeConfigSectionHandler.Config.DbCommand.DbCommandTimeout; }
			set { RuntimeConfigSectionHandler.Config.DbCommand.DbCommandTimeout = value; }
		}

		/// <summary>
		/// Ex. "00:02:00"
		/// </summary>
		public static string PollingInterval
		{
			// The getter uses TimeSpan.ToString, which gives "hh:mm:ss" for intervals under a day.
			// The setter uses TimeSpan.Parse, which throws on text it cannot parse.
			get { return RuntimeConfigSectionHandler.Config.DataQueryCache.PollingInterval.ToString(); }
			set { RuntimeConfigSectionHandler.Config.DataQueryCache.PollingInterval = TimeSpan.Parse(value); }
		}

		public static int CacheMemoryLimitMegabytes
		{
			get { return RuntimeConfigSectionHandler.Config.DataQueryCache.CacheMemoryLimitMegabytes; }
			set { RuntimeConfigSectionHandler.Config.DataQueryCache.CacheMemoryLimitMegabytes = value; }
		}

		public static int PhysicalMemoryLimitPercentage
		{
			get { return RuntimeConfigSectionHandler.Config.DataQueryCache.PhysicalMemoryLimitPercentage; }
			set { RuntimeConfigSectionHandler.Config.DataQueryCache.PhysicalMemoryLimitPercentage = value; }
		}

		public static TimeSpan CompileLockAcquisitionTimeout
		{
			get { return RuntimeConfigSectionHandler.Config.RuleEngine.CompileLockAcquisitionTimeout; }
		}

		public static int CompiledApplicationCacheDepth
		{
			get { return RuntimeConfigSectionHandler.Config.RuleEngine.CompiledApplicationCacheDepth; }
			set { RuntimeConfigSectionHandler.Config.RuleEngine.CompiledApplicationCacheDepth = value; }
		}

		public static bool EnableBackgroundCompilation
		{
			// True if either the rule engine or the catalog element enables it, but the setter
			// writes only the rule engine flag. With the catalog flag on, setting false still
			// reads back true.
			get => RuntimeConfigSectionHandler.Config.RuleEngine.EnableBackgroundCompilation || RuntimeConfigSectionHandler.Config.CatalogRuleApplication.EnableBackgroundCompilation;
			set { RuntimeConfigSectionHandler.Config.RuleEngine.EnableBackgroundCompilation = value; }
		}

		public static TimeSpan CatalogConnectionTimeout
		{
			get { return RuntimeConfigSectionHandler.Config.CatalogRuleApplication.ConnectionTimeout; }
		}

		public static TimeSpan CatalogRefreshInterval
		{
			get { return RuntimeConfigSectionHandler.Config.CatalogRuleApplication.RefreshInterval; }
		}
	}
}
