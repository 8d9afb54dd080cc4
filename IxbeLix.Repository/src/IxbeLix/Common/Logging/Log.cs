using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using IxbeLix.Repository.Logging.Configuration;
using IxbeLix.Repository.Logging.LogEntries;
using IxbeLix.Repository.Logging.Loggers;

namespace IxbeLix.Common.Logging
{
	/// <summary>
	/// A named log. Its entries go to the loggers of the logging configuration section
	/// ("ixbelix.logging"): to the loggers of the group whose type name is the log's name, or,
	/// when there is no such group, to the top-level loggers. Without the section nothing is
	/// written.
	/// </summary>
	public class Log
	{
		public const string SectionName = "ixbelix.logging";

		private static readonly Lazy<ILoggerConfigCollection> s_configuration = new Lazy<ILoggerConfigCollection>(ReadConfiguration);

		private readonly string _name;
		private readonly Lazy<LoggerBase[]> _loggers;

		public Log(string name)
		{
			_name = name;
			_loggers = new Lazy<LoggerBase[]>(CreateLoggers);
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// The highest level any logger of this log writes, or None when it has no loggers.
		/// </summary>
		public LogLevel GroupLogLevel
		{
			get
			{
				var loggers = _loggers.Value;
				return loggers.Length == 0 ? LogLevel.None : loggers.Max(l => l.Level);
			}
		}

		/// <summary>
		/// True if some logger of this log writes entries of the level.
		/// </summary>
		public bool IsEnabled(LogLevel level)
		{
			return _loggers.Value.Any(l => l.IsEnabled(level));
		}

		public void LogDebugMessage(object sender, string message)
		{
			LogItem(sender, message, null, LogLevel.Debug);
		}

		public void LogInformation(object sender, string message)
		{
			LogItem(sender, message, null, LogLevel.Info);
		}

		/// <summary>
		/// The message is only built when information entries are written.
		/// </summary>
		public void LogInformation(object sender, Func<string> message)
		{
			if (IsEnabled(LogLevel.Info))
				LogItem(sender, message(), null, LogLevel.Info);
		}

		public void LogWarning(object sender, string message)
		{
			LogItem(sender, message, null, LogLevel.Warn);
		}

		public void LogWarning(object sender, Exception exception)
		{
			LogItem(sender, exception.Message, exception.ToString(), LogLevel.Warn);
		}

		public void LogError(object sender, string message)
		{
			LogItem(sender, message, null, LogLevel.Error);
		}

		public void LogError(object sender, Exception exception)
		{
			LogItem(sender, exception.Message, exception.ToString(), LogLevel.Error);
		}

		/// <summary>
		/// Logs the exception together with the rule application and the request it happened in.
		/// </summary>
		public void LogError(object sender, Exception exception, string ruleApplicationName, string requestId)
		{
			string message = string.Format("{0} (Rule application: '{1}', request id: '{2}')", exception.Message, ruleApplicationName, requestId);
			LogItem(sender, message, exception.ToString(), LogLevel.Error);
		}

		public void LogFatal(object sender, string message)
		{
			LogItem(sender, message, null, LogLevel.Fatal);
		}

		/// <summary>
		/// Writes the entry at the level to every logger that writes that level.
		/// </summary>
		public void LogItem(object sender, string text, string details, LogLevel level)
		{
			Write(new LogEntry(_name, sender, level, text, details), false);
		}

		/// <summary>
		/// Writes the entry at the level; with bypassLevelCheck every logger writes it, whatever
		/// its level.
		/// </summary>
		public void LogItem(object sender, string text, LogLevel level, bool bypassLevelCheck)
		{
			Write(new LogEntry(_name, sender, level, text, null), bypassLevelCheck);
		}

		private void Write(ILogEntry entry, bool bypassLevelCheck)
		{
			foreach (var logger in _loggers.Value)
			{
				logger.Write(entry, bypassLevelCheck);
			}
		}

		private LoggerBase[] CreateLoggers()
		{
			var configuration = s_configuration.Value;
			if (configuration == null)
				return new LoggerBase[0];

			var group = configuration.OfType<LoggerGroupConfig>().FirstOrDefault(g => g.TypeName == _name);
			IEnumerable<LoggerConfig> loggerConfigs = group != null
				? group.Loggers
				: configuration.OfType<LoggerConfig>();

			var loggers = new List<LoggerBase>();
			foreach (var loggerConfig in loggerConfigs)
			{
				var logger = CreateLogger(loggerConfig);
				if (logger != null)
					loggers.Add(logger);
			}
			return loggers.ToArray();
		}

		/// <summary>
		/// A logger that cannot be made is left out; the reason goes to the trace listeners.
		/// </summary>
		private static LoggerBase CreateLogger(LoggerConfig config)
		{
			try
			{
				Type type = typeof(Log).Assembly.GetType(config.TypeName) ?? Type.GetType(config.TypeName, true);
				var logger = (LoggerBase)Activator.CreateInstance(type, true);
				logger.Level = config.LogLevel;
				logger.Initialize(config.Options);
				return logger;
			}
			catch (Exception e)
			{
				Trace.WriteLine($"Could not create logger '{config.TypeName}': {e}");
				return null;
			}
		}

		private static ILoggerConfigCollection ReadConfiguration()
		{
			try
			{
				return ConfigurationManager.GetSection(SectionName) as ILoggerConfigCollection;
			}
			catch (ConfigurationException e)
			{
				Trace.WriteLine($"Configuration section '<{SectionName}/>' could not be read; nothing is logged: {e}");
				return null;
			}
		}
	}
}
