using System;
using System.Configuration;
using System.Reflection;

namespace IxbeLix.Runtime.Configuration
{
	/// <summary>
	/// Defines CatalogRuleApplication config options
	/// </summary>
	[Obfuscation]
	internal sealed class CatalogRuleApplicationConfigElement : ConfigurationElement
	{
		/// <summary>
		/// Determines how often to check for a new version of a Rule Application set to be synchronized.
		/// </summary>
		[ConfigurationProperty("refreshInterval", DefaultValue = "00:00:30")]
		public TimeSpan RefreshInterval
		{
			get
			{
				TimeSpan value;
				// A valid appSettings value overrides the element attribute; otherwise the
				// attribute or its 30 second default applies.
				return AppSettingConstants.TryGetTimeSpanSetting(AppSettingConstants.RefreshInterval, out value)
                    ? value
					: (TimeSpan) this["refreshInterval"];
			}

			set { this["refreshInterval"] = value; }
		}
		
		/// <summary>
		/// Amount of time to wait for a connection to Catalog
		/// </summary>
		[ConfigurationProperty("connectionTimeout", DefaultValue = "00:01:00")]
		public TimeSpan ConnectionTimeout
		{
            get
            {
                TimeSpan value;
                // The appSettings value wins when it parses; otherwise the attribute, defaulting
                // to one minute.
                return AppSettingConstants.TryGetTimeSpanSetting(AppSettingConstants.ConnectionTimeout, out value)
                    ? value
                    : (TimeSpan)this["connectionTimeout"];
            }

			set { this["connectionTimeout"] = value; }
		}
		
		/// <summary>
		/// Whether or not to enable background compilation of Catalog synchronized Rule Applications
		/// </summary>
		[ConfigurationProperty("enableBackgroundCompilation", DefaultValue = false)]
		public bool EnableBackgroundCompilation
		{
            get
            {
                bool value;
                // An unparsable appSettings value such as "yes" is ignored and the attribute,
                // default false, is used instead.
                return AppSettingConstants.TryGetBoolSetting(AppSettingConstants.EnableCatalogBackgroundCompilation, out value)
                    ? value
                    : (bool)this["enableBackgroundCompilation"];
            }

			set { this["enableBackgroundCompilation"] = value; }
		}
	}
}
