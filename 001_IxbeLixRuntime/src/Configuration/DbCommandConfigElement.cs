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
		/// Not read by the property below; the attribute default of 30 seconds applies instead.
		/// </summary>
		private const int COMANDTIMEOUT_DEFAULT = 30;

		#endregion

		#region Configuration Properties
		[Obfuscation]
		[ConfigurationProperty("commandTimeout", DefaultValue = 30)]
		public int DbCommandTimeout
		{
			get
			{
				int intValue;
				// The app-setting key ends in "dbCommandTimeout" while the attribute is
				// "commandTimeout", so the two names differ.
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
