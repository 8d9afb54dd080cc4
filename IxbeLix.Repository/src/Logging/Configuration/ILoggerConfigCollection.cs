using System.Collections.Generic;

namespace IxbeLix.Repository.Logging.Configuration
{
	/// <summary>
	/// The content of the logging section: the top-level loggers and the logger groups, in
	/// document order.
	/// </summary>
	internal class ILoggerConfigCollection : List<LoggerConfigBase>
	{
	}
}
