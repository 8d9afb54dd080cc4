/*
 * Configuration element for the data query cache's memory limits and polling interval. Each getter
 * first asks for an app setting under the "ixbelix:runtime:dataQueryCache:" prefix and falls back
 * to the XML attribute only when that lookup fails. Setters write only the attribute, so an app
 * setting keeps shadowing any value set in code.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Reflection;

#endregion

namespace IxbeLix.Runtime.Configuration
{
	[Obfuscation]
	internal sealed class DataQueryCacheConfigElement : ConfigurationElement
	{
		#region Configuration Properties
		/// <summary>
		/// Both memory limits default to 0 when neither the app setting nor the attribute is
		/// present.
		/// </summary>
		[ConfigurationProperty("cacheMemoryLimitMegabytes", DefaultValue = 0)]
		public Int32 CacheMemoryLimitMegabytes
		{
			get
			{
				int intValue;
				if (AppSettingConstants.TryGetIntSetting("ixbelix:runtime:dataQueryCache:cacheMemoryLimitMegabytes", out intValue))
				{
					return intValue;
				}

				return (Int32)this["cacheMemoryLimitMegabytes"];
			}
			set { this["cacheMemoryLimitMegabytes"] = value; }
		}

		[ConfigurationProperty("physicalMemoryLimitPercentage", DefaultValue = 0)]
		public Int32 PhysicalMemoryLimitPercentage
		{
			get
			{
				int intValue;
				if (AppSettingConstants.TryGetIntSetting("ixbelix:runtime:dataQueryCache:physicalMemoryLimitPercentage", out intValue))
				{
					return intValue;
				}

				return (Int32)this["physicalMemoryLimitPercentage"];
			}
			set { this["physicalMemoryLimitPercentage"] = value; }
		}

		/// <summary>
		/// The configuration system converts the default string to a TimeSpan of two minutes, and
		/// the cast below relies on that conversion.
		/// </summary>
		[ConfigurationProperty("pollingInterval", DefaultValue = "00:02:00")]
		public TimeSpan PollingInterval
		{
			get
			{
				TimeSpan timeSpanValue;
				if (AppSettingConstants.TryGetTimeSpanSetting("ixbelix:runtime:dataQueryCache:pollingInterval", out timeSpanValue))
				{
					return timeSpanValue;
				}

				return (TimeSpan)this["pollingInterval"];
			}
			set
			{
				this["pollingInterval"] = value;
			}
		}
		#endregion
	}
}
