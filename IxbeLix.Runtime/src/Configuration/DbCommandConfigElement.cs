/*
 * Holds the database command timeout, letting an app setting override the configured
 * commandTimeout attribute, which defaults to 30.
 */
#region Using Directives

using System.Configuration;
using System.Reflection;

#endregion

namespace IxbeLix.Runtime.Configuration
{
	[Obfuscation]
	internal sealed class DbCommandConfigElement : ConfigurationElement
	{
		#region Defaults

		/// <summary>
		/// Default of the commandTimeout attribute below, in seconds.
		/// </summary>
		private const int COMANDTIMEOUT_DEFAULT = 30;

		#endregion

		#region Configuration Properties
		[Obfuscation]
		[ConfigurationProperty("commandTimeout", DefaultValue = COMANDTIMEOUT_DEFAULT)]
		public int DbCommandTimeout
		{
			get
			{
				int intValue;
				// The app setting key ends in "dbCommandTimeout" while the attribute is
				// "commandTimeout", so the two sources are looked up under different names.
				if (AppSettingConstants.TryGetIntSetting("ixbelix:runtime:dbCommand:dbCommandTimeout", out intValue))
				{
					return intValue;
				}

				return (int)this["commandTimeout"];
			}
			set { this["commandTimeout"] = value; }
		}
		#endregion
	}
}
