using System;
using System.Collections;
using System.IO;
using System.Text;
using IxbeLix.Repository.Logging.LogEntries;

namespace IxbeLix.Repository.Logging.Loggers
{
	/// <summary>
	/// Appends each entry's text to a file. The "filename" option names the file; without it
	/// the default log file is used.
	/// </summary>
	[global::System.Reflection.Obfuscation]
	internal class FileLogger : Logger
	{
		public static readonly string FILENAME_OPTION = "filename";

		private const string DefaultLogFileName = "IxbeLix.log";

		private static readonly object FileWriteSemaphore = new object();

		private string _filename;

		/// <summary>
		/// The default log file: IxbeLix.log in a Logs folder below the application's base
		/// directory.
		/// </summary>
		public static string GetLogFilenameToUse()
		{
			return GetLogFilenameToUse(Path.Combine("Logs", DefaultLogFileName));
		}

		/// <summary>
		/// The full path of the given log file name: environment variables are expanded and a
		/// relative path is taken from the application's base directory.
		/// </summary>
		public static string GetLogFilenameToUse(string filename)
		{
			string expanded = Environment.ExpandEnvironmentVariables(filename);
			if (!Path.IsPathRooted(expanded))
				expanded = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, expanded);
			return Path.GetFullPath(expanded);
		}

		public override void Initialize(IDictionary options)
		{
			base.Initialize(options);
			var filename = (string)Options[FILENAME_OPTION];
			_filename = string.IsNullOrEmpty(filename) ? GetLogFilenameToUse() : GetLogFilenameToUse(filename);
		}

		protected override void OnWrite(ILogEntry entry, bool bypassLevelCheck)
		{
			lock (FileWriteSemaphore)
			{
				var directoryPath = Path.GetDirectoryName(_filename);
				if (!Directory.Exists(directoryPath))
					Directory.CreateDirectory(directoryPath);
				File.AppendAllText(_filename, GetLogEntry(entry) + Environment.NewLine, Encoding.UTF8);
			}
		}
	}
}
