using IxbeLix.Common.Logging;

namespace IxbeLix.Repository.Logging.Configuration
{
	/// <summary>
	/// What a logger or a group of loggers in the logging section names: a type name and a
	/// level.
	/// </summary>
	internal abstract class LoggerConfigBase
	{
		public string TypeName { get; set; }

		public LogLevel LogLevel { get; set; }
	}
}
