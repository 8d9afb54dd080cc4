/*
 * Configuration element for rule engine settings: cache depth, compile lock timeout, lock
 * stack-trace capture, background compilation, and the assembly, type and service names of a
 * metric logger and a rule execution log sink. Each getter first checks an app setting keyed
 * "ixbelix:runtime:ruleEngine:" plus the setting name, and returns the XML attribute only when no
 * usable override exists. Setters write only the attribute. The int, TimeSpan and bool properties
 * go through typed lookup helpers, while the string properties read AppSettings directly.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Reflection;

#endregion

namespace IxbeLix.Runtime.Configuration
{
	[Obfuscation(ApplyToMembers = true)]
	internal sealed class RuleEngineConfigElement : ConfigurationElement
	{
		/// <summary>
		/// ConfigurationElement normally rejects writes once it is loaded from a file. Returning
		/// false keeps the setters usable at run time, as when the default section copies the
		/// legacy cache-depth app setting into CompiledApplicationCacheDepth.
		/// </summary>
		public override bool IsReadOnly()
		{
			return false;
		}

		#region Configuration Properties
		/// <summary>
		/// A value from the "ixbelix:runtime:ruleEngine:" app setting always wins over this
		/// attribute, including values set through the setter.
		/// </summary>
		[ConfigurationProperty("compiledApplicationCacheDepth", DefaultValue = 25)]
		public int CompiledApplicationCacheDepth
		{
			get
			{
				int intValue;
				if (AppSettingConstants.TryGetIntSetting("ixbelix:runtime:ruleEngine:compiledApplicationCacheDepth", out intValue))
				{
					return intValue;
				}

				return (int)this["compiledApplicationCacheDepth"];
			}
			set { this["compiledApplicationCacheDepth"] = value; }
		}

		/// <summary>
		/// The default of "00:30:00" becomes a thirty-minute TimeSpan.
		/// </summary>
		[ConfigurationProperty("compileLockAcquisitionTimeout", DefaultValue = "00:30:00")]
		public TimeSpan CompileLockAcquisitionTimeout
		{
			get
			{
				TimeSpan timeSpanValue;
				if (AppSettingConstants.TryGetTimeSpanSetting("ixbelix:runtime:ruleEngine:compileLockAcquisitionTimeout", out timeSpanValue))
				{
					return timeSpanValue;
				}

				return (TimeSpan)this["compileLockAcquisitionTimeout"];
			}
			set
			{
				this["compileLockAcquisitionTimeout"] = value;
			}
		}

		/// <summary>
		/// RuntimeConfig exposes CaptureLockOwnerStackTrace as a constant rather than reading this
		/// property.
		/// </summary>
		[ConfigurationProperty("captureLockOwnerStackTrace", DefaultValue = false)]
		public bool CaptureLockOwnerStackTrace
		{
			get
			{
				bool boolValue;
				// The bool override is consulted first, so an app setting of false can switch off
				// an attribute set to true.
				if (AppSettingConstants.TryGetBoolSetting("ixbelix:runtime:ruleEngine:captureLockOwnerStackTrace", out boolValue))
				{
					return boolValue;
				}

				return (bool)this["captureLockOwnerStackTrace"];
			}
			set { this["captureLockOwnerStackTrace"] = value; }
		}

		/// <summary>
		/// This flag is one of two sources, because RuntimeConfig ORs it with the catalog element's
		/// EnableBackgroundCompilation.
		/// </summary>
		[ConfigurationProperty("enableBackgroundCompilation", DefaultValue = false)]
		public bool EnableBackgroundCompilation
		{
			get
			{
				bool boolValue;
				if (AppSettingConstants.TryGetBoolSetting("ixbelix:runtime:ruleEngine:enableBackgroundCompilation", out boolValue))
				{
					return boolValue;
				}

				return (bool)this["enableBackgroundCompilation"];
			}
			set
			{
				this["enableBackgroundCompilation"] = value;
			}
		}

		[ConfigurationProperty("metricLoggerAssemblyName")]
		public string MetricLoggerAssemblyName
		{
			get
			{
				// A missing or whitespace-only app setting counts as absent, so a value of "  "
				// falls back to the attribute. AppSettings is indexed twice: once to test the
				// value and once to return it.
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerAssemblyName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerAssemblyName"];
				}

				return (string)this["metricLoggerAssemblyName"];
			}

			set { this["metricLoggerAssemblyName"] = value; }
		}

		[ConfigurationProperty("metricLoggerTypeName")]
		public string MetricLoggerTypeName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerTypeName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerTypeName"];
				}

				return (string)this["metricLoggerTypeName"];
			}

			set { this["metricLoggerTypeName"] = value; }
		}

		/// <summary>
		/// The service name defaults to "RuleSession" when neither source supplies one, and the log
		/// sink service name below shares that default.
		/// </summary>
		[ConfigurationProperty("metricLoggerServiceName", DefaultValue = "RuleSession")]
		public string MetricLoggerServiceName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerServiceName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:metricLoggerServiceName"];
				}

				return (string)this["metricLoggerServiceName"];
			}

			set { this["metricLoggerServiceName"] = value; }
		}

		/// <summary>
		/// The log sink trio follows the same override-then-attribute pattern as the metric logger
		/// trio above.
		/// </summary>
		[ConfigurationProperty("ruleExecutionLogSinkAssemblyName")]
		public string RuleExecutionLogSinkAssemblyName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkAssemblyName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkAssemblyName"];
				}

				return (string)this["ruleExecutionLogSinkAssemblyName"];
			}

			set { this["ruleExecutionLogSinkAssemblyName"] = value; }
		}

		[ConfigurationProperty("ruleExecutionLogSinkTypeName")]
		public string RuleExecutionLogSinkTypeName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkTypeName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkTypeName"];
				}

				return (string)this["ruleExecutionLogSinkTypeName"];
			}

			set { this["ruleExecutionLogSinkTypeName"] = value; }
		}

		[ConfigurationProperty("ruleExecutionLogSinkServiceName", DefaultValue = "RuleSession")]
		public string RuleExecutionLogSinkServiceName
		{
			get
			{
				if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkServiceName"]))
				{
					return ConfigurationManager.AppSettings["ixbelix:runtime:ruleEngine:ruleExecutionLogSinkServiceName"];
				}

				return (string)this["ruleExecutionLogSinkServiceName"];
			}

			set { this["ruleExecutionLogSinkServiceName"] = value; }
		}

		#endregion
	}
}
