/*
 * Turns the logging configuration section into an ILoggerConfigCollection. Top-level logger
 * elements become LoggerConfig entries, and each group element becomes a LoggerGroupConfig that
 * holds its own loggers and their name/value options. Every element needs a typeName and a level,
 * which a grouped logger may inherit from its group. A level set in app settings or in
 * IxbeLixLogLevel replaces the level of every element that has or inherits one.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Xml;
using IxbeLix.Common.Exceptions;
using IxbeLix.Common.Logging;
using IxbeLix.Repository.Configuration;

namespace IxbeLix.Repository.Logging.Configuration
{
	/// <summary>
	/// This class parses the loggingConfiguration node out of the Service.exe.Config
	/// </summary>
	[System.Reflection.Obfuscation]
	internal class LoggingSectionHandler : IConfigurationSectionHandler
	{
		public const string LogLevelEnvironmentVariableOverride = "IxbeLixLogLevel";

		private readonly Dictionary<string, string[]> _groups = new Dictionary<string, string[]>();

		public object Create(object parent, object configContext, XmlNode section)
		{
			var loggers = new ILoggerConfigCollection();
			// Top-level loggers are read with isInGroup false, so each must carry its own level
			// attribute.
			loggers.AddRange(GetLoggersFromXml((XmlElement)section, false));

			XmlNodeList groupNodes = section.SelectNodes("group");
			foreach (XmlElement groupNode in groupNodes)
			{
				var loggerGroup = new LoggerGroupConfig();
				// The group element goes through the same checks, so it needs typeName and level
				// even though its loggers may inherit that level.
				PopulateLoggerConfig(loggerGroup, groupNode, false);
				loggerGroup.Loggers.AddRange(GetLoggersFromXml(groupNode, true));
				loggers.Add(loggerGroup);
			}

			return loggers;
		}

		private LoggerConfig[] GetLoggersFromXml(XmlElement parentNode, bool isInGroup)
		{
			var loggers = new List<LoggerConfig>();
			// A bare name in SelectNodes matches only direct children, so loggers inside a group
			// are not read again at the top level.
			XmlNodeList loggerNodes = parentNode.SelectNodes("logger");
			foreach (XmlElement loggerNode in loggerNodes)
			{
				var loggerConfig = new LoggerConfig();
				PopulateLoggerConfig(loggerConfig, loggerNode, isInGroup);
				loggers.Add(loggerConfig);

				// Configure Options
				XmlNodeList optionNodes = loggerNode.SelectNodes("option");
				foreach (XmlElement optionNode in optionNodes)
				{
					loggerConfig.Options.Add(optionNode.GetAttribute("name"), optionNode.GetAttribute("value"));
				}
			}

			return loggers.ToArray();
		}

		private void PopulateLoggerConfig(LoggerConfigBase loggerConfig, XmlElement loggerNode, bool isInGroup)
		{
			if (loggerNode.HasAttribute("typeName"))
			{
				loggerConfig.TypeName = loggerNode.GetAttribute("typeName");
			}
			else
			{
				throw new ConfigurationErrorsException(LoggingResourceManager.GetException("MissingTypeNameAttribute", loggerNode.Name), loggerNode);
			}

			// The override is applied only where a level exists or is inherited; a top-level
			// logger with no level attribute still fails.
			LogLevel? logLevelToUse = CheckForLogLevelOverride();


			if (loggerNode.HasAttribute("level"))
			{
				var loggerLevel = loggerNode.GetAttribute("level");
				try
				{
					// When an override is set, ?? skips Enum.Parse and the attribute's own value
					// is never validated. Otherwise the parse ignores case, and any failure
					// reports InvalidLevelValue with the valid names.
					loggerConfig.LogLevel = logLevelToUse ?? (LogLevel)Enum.Parse(typeof(LogLevel), loggerLevel, true);
				}
				catch
				{
					throw new ConfigurationErrorsException(
						LoggingResourceManager.GetException("InvalidLevelValue", loggerNode.Name, loggerNode.GetAttribute("level"), string.Join(", ", Enum.GetNames(typeof(LogLevel)))),
						loggerNode);
				}
			}
			else if (isInGroup)
			{
				// A grouped logger with no level inherits it from its parent, which must be an
				// element named group with a level attribute; otherwise RuleException is thrown.
				var groupElement = loggerNode.ParentNode as XmlElement;
				if (groupElement == null)
				{
					throw new RuleException("Expected '" + typeof(XmlElement).Name + "' parent but got '" + loggerNode.ParentNode.GetType().Name + "'");
				}
				if (groupElement.Name != "group")
				{
					throw new RuleException("Expected 'group' parent to '" + loggerNode.Name + "' but got '" + groupElement.Name + "'");
				}
				if (!groupElement.HasAttribute("level"))
				{
					throw new RuleException("Expected 'group' parent to have level attribute");
				}

				try
				{
					loggerConfig.LogLevel = logLevelToUse ?? (LogLevel)Enum.Parse(typeof(LogLevel), groupElement.GetAttribute("level"), true);
				}
				catch
				{
					throw new ConfigurationErrorsException(
						LoggingResourceManager.GetException("InvalidLevelValue", loggerNode.Name, groupElement.GetAttribute("level"), string.Join(", ", Enum.GetNames(typeof(LogLevel)))),
						loggerNode);
				}
			}
			else
			{
				throw new ConfigurationErrorsException(LoggingResourceManager.GetException("MissingLevelAttribute", loggerNode.Name), loggerNode);
			}
		}

		/// <summary>
		/// Runs once per element and checks the app setting first, then IxbeLixLogLevel through
		/// GetAzureSdkValue. Unlike the config attributes, these values are parsed
		/// case-sensitively, so a value in the wrong case falls through to the next source or to
		/// null.
		/// </summary>
		private LogLevel? CheckForLogLevelOverride()
		{
			var appConfigOverrideLogLevel = ConfigurationManager.AppSettings[AppSettingConstants.LoggingLevel];
			if (
				! string.IsNullOrWhiteSpace(appConfigOverrideLogLevel) &&
				Enum.TryParse<LogLevel>(ConfigurationManager.AppSettings[AppSettingConstants.LoggingLevel], out var overrideLogLevel)
				)
			{
				return overrideLogLevel;
			}

			var overrideLogLevelString = AzureCompatibleConfigurationElement.GetAzureSdkValue(LogLevelEnvironmentVariableOverride);
			if (
				!string.IsNullOrEmpty(overrideLogLevelString) &&
				Enum.TryParse<LogLevel>(overrideLogLevelString, out overrideLogLevel)
			)
			{
				return overrideLogLevel;
			}

			return null;
		}

		public string[] GroupNames => new List<string>(_groups.Keys).ToArray();

		/// <summary>
		/// An unknown group name throws ArgumentException instead of returning an empty array.
		/// </summary>
		public string[] GetTypeNamesInGroup(string groupName)
		{
			if (_groups.ContainsKey(groupName))
				return _groups[groupName];
			throw new ArgumentException(string.Format("The group '{0}' does not exist", groupName), nameof(groupName));
		}
	}
}
