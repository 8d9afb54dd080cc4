/*
 * Internal compile-time defaults for authoring settings.
 */
namespace IxbeLix.Authoring.Configuration
{
	using System;
	using System.Reflection;

	[Obfuscation(Exclude = false)]
	static class AuthoringDefaults
	{
		public const bool LEGACY_25_OVERRIDES_ENABLED_DEFAULT = false;
		public const bool RETURN_DETAIL_STATS_INFO_DEFAULT = true;
		/// <summary>
		/// 100 * 1000 gives 100,000 items.
		/// </summary>
		public const Int32 MAX_ITEMS_IN_OBJECT_GRAPH_DEFAULT = 100 * 1000;
		/// <summary>
		/// Interval strings use the days.hours:minutes:seconds layout, so this is 30 days and the
		/// timeout below is 1 hour 30 minutes.
		/// </summary>
		public const string LOG_FILE_CLEAN_UP_INTERVAL_DEFAULT = "30.00:00:00";
		public const string CATALOG_CONNECTION_UPGRADER_TIMEOUT_DEFAULT = "01:30:00";
	}
}
