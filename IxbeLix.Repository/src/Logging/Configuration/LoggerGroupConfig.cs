using System.Collections.Generic;

namespace IxbeLix.Repository.Logging.Configuration
{
	/// <summary>
	/// One "group" element: the group's type name names the log it serves, and its loggers
	/// write that log's entries.
	/// </summary>
	internal class LoggerGroupConfig : LoggerConfigBase
	{
		private readonly List<LoggerConfig> _loggers = new List<LoggerConfig>();

		public List<LoggerConfig> Loggers
		{
			get { return _loggers; }
		}
	}
}
