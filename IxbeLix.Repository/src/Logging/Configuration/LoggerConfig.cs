using System.Collections;

namespace IxbeLix.Repository.Logging.Configuration
{
	/// <summary>
	/// One "logger" element: the logger's type, its level and its "option" name-value pairs.
	/// </summary>
	internal class LoggerConfig : LoggerConfigBase
	{
		private readonly Hashtable _options = new Hashtable();

		/// <summary>
		/// The options by name; adding a name twice throws.
		/// </summary>
		public Hashtable Options
		{
			get { return _options; }
		}
	}
}
