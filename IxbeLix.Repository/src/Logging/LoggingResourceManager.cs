using System.Globalization;
using System.Resources;

namespace IxbeLix.Repository.Logging
{
	/// <summary>
	/// The messages of the logging configuration and the loggers, from
	/// LoggingResourceManager.resx.
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal static class LoggingResourceManager
	{
		private static readonly ResourceManager _resourceManager =
			new ResourceManager("IxbeLix.Repository.Logging.LoggingResourceManager", typeof(LoggingResourceManager).Assembly);

		/// <summary>
		/// The exception message stored under the name, formatted with the arguments.
		/// </summary>
		public static string GetException(string name, params object[] args)
		{
			string format = _resourceManager.GetString(name, CultureInfo.CurrentUICulture);
			if (args == null || args.Length == 0)
				return format;
			return string.Format(CultureInfo.CurrentCulture, format, args);
		}
	}
}
