/*
 * Holds the configuration key that names the logging level setting.
 */
using System;

namespace IxbeLix.Repository.Logging.Configuration
{
	public class AppSettingConstants
	{
		public AppSettingConstants()
		{
		}

		internal static String LoggingLevel = "ixbelix:logging:level";
	}
}
