#region Using Directives

using System;
using System.Configuration;
using System.Reflection;
using System.Xml;
using IxbeLix.Common.Exceptions;

#endregion

namespace IxbeLix.Runtime.Configuration
{
	/// <summary>
	/// This class implements the official configuration handling logic
	/// for the IxbeLix runtime.
	/// </summary>
	[Serializable]
	public sealed class RuntimeConfigSectionHandler : ConfigurationSection, Common.Configuration.IConfigSectionHandler
	{
		public const string SectionHandlerName = "ixbelix.runtime";

		/// <summary>
		/// Nested static holder so the section loads lazily and once, on first use of Config, with
		/// thread-safe type initialization.
		/// </summary>
		private static class ConfigSectionInitializer
		{
			/// <summary>
			/// Passing false means a malformed section throws instead of falling back to defaults.
			/// </summary>
			internal static readonly RuntimeConfigSectionHandler ConfigHolder = GetSection(false);
		}

		/// <summary>
		/// Legacy keys still honored when the section is absent.
		/// </summary>
		public static readonly string[] LegacyAppSettingsUpgraded = new string[] { "IxbeLix.CompiledApplicationCacheDepth" };

		private static RuntimeConfigSectionHandler DefaultConfigSectionWithLegacyAppSettingsLoaded
		{
			get
			{
				var toReturn = new RuntimeConfigSectionHandler();
				try
				{
					// Reading any key forces appSettings to be parsed, which surfaces a malformed
					// appSettings section before the legacy keys are read.
					var s = ConfigurationManager.AppSettings["test"];
				}
				catch (ConfigurationErrorsException)
				{
					// log warning
					Logger.LogWarning(typeof(RuntimeConfigSectionHandler).FullName, IntegrationExceptionFactory.AppSettingsSectionMissingOrMalformed().Message);

					return toReturn;
				}

				if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["IxbeLix.CompiledApplicationCacheDepth"]))
				{
					// Convert.ToInt32 throws on a non-numeric value, so this exception is not
					// caught here.
					toReturn.RuleEngine.CompiledApplicationCacheDepth = Convert.ToInt32(ConfigurationManager.AppSettings["IxbeLix.CompiledApplicationCacheDepth"]);
				}

				return toReturn;
			}
		}

		private static RuntimeConfigSectionHandler GetSection(bool suppressExceptionOnMalformedConfigurationSection)
		{
			try
			{

				// The resolver is attached only while the section is read, so types named in the
				// config can bind to assemblies already loaded. The finally block detaches it even
				// on failure.
				AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
				RuntimeConfigSectionHandler runtimeConfigSectionHandler;
				try
				{
					runtimeConfigSectionHandler = (RuntimeConfigSectionHandler)ConfigurationManager.GetSection(SectionHandlerName);
				}
				finally
				{
					AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
				}
				// A section that is declared but has no element in the file counts as missing, so
				// the legacy app settings are used instead.
				if (runtimeConfigSectionHandler == null || !runtimeConfigSectionHandler.ElementInformation.IsPresent)
				{
					Logger.LogDebug(typeof (RuntimeConfigSectionHandler).FullName, IntegrationExceptionFactory.ConfigurationSectionMissing(SectionHandlerName).Message);
					runtimeConfigSectionHandler = DefaultConfigSectionWithLegacyAppSettingsLoaded;
				}
				return runtimeConfigSectionHandler;
			}
			catch (ConfigurationErrorsException cex)
			{
				if (suppressExceptionOnMalformedConfigurationSection)
				{
					//log warning
					Logger.LogWarning(typeof(RuntimeConfigSectionHandler).FullName, IntegrationExceptionFactory.ConfigurationSectionMalformed(SectionHandlerName, cex.Message).Message);

					return DefaultConfigSectionWithLegacyAppSettingsLoaded;
				}

				// Wraps the configuration error with the file name and section name for the
				// caller.
				throw IntegrationExceptionFactory.ConfigurationReadingError(cex.Filename, SectionHandlerName, Environment.NewLine, cex.Message, cex);
			}
		}

		private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			//being defensive here because we've seen some problems with Assembly Binding.
			//so it's already being called when the assembly name has commas in it.
			string aname;
			if (args.Name.Contains(","))
			{
				aname = args.Name.Substring(0, args.Name.IndexOf(','));
			}
			else
			{
				aname = args.Name;
			}

			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (a.GetName().Name == aname)
				{
					return a;
				}
			}
			// Returning null lets normal binding failure proceed.
			return null;
		}

		/// <summary>
		/// The constructor is private so instances come from the configuration system or from the
		/// default-section path.
		/// </summary>
		private RuntimeConfigSectionHandler()
			: base()
		{
		}

		[Obfuscation]
		[ConfigurationProperty("ruleEngine")]
		internal RuleEngineConfigElement RuleEngine
		{
			get { return (RuleEngineConfigElement)this["ruleEngine"]; }
			set { this["ruleEngine"] = value; }
		}

		[Obfuscation]
		[ConfigurationProperty("catalogRuleApplication")]
		internal CatalogRuleApplicationConfigElement CatalogRuleApplication
		{
			get { return (CatalogRuleApplicationConfigElement)this["catalogRuleApplication"]; }
			set { this["catalogRuleApplication"] = value; }
		}

		[Obfuscation]
		[ConfigurationProperty("dbCommand")]
		internal DbCommandConfigElement DbCommand
		{
			get { return (DbCommandConfigElement)this["dbCommand"]; }
			set { this["dbCommand"] = value; }
		}

		[Obfuscation]
		[ConfigurationProperty("dataQueryCache")]
		internal DataQueryCacheConfigElement DataQueryCache
		{
			get { return (DataQueryCacheConfigElement)this["dataQueryCache"]; }
			set { this["dataQueryCache"] = value; }
		}

		/// <summary>
		/// Retrieves the current <see cref="RuntimeConfigSectionHandler"/> instance.
		/// </summary>
		[Obfuscation]
		internal static RuntimeConfigSectionHandler Config
		{
			get 
			{ 
				// A failure in the holder's initializer reaches here wrapped in
				// TypeInitializationException. Every later access fails the same way, since the
				// type is not initialized again.
				try 
				{
					return ConfigSectionInitializer.ConfigHolder;
				}
				catch (TypeInitializationException tiex)
				{
					if (tiex.InnerException != null && tiex.InnerException is RuleException)
					{
						//make sure we re-throw the inner exception so that the public API throws the documented exception
						throw tiex.InnerException;
					}

					//throw a type init exception if it's not a rule exception
					throw;
				}
			}
		}

		/// <summary>
		/// Retrieves the <see cref="RuntimeConfigSectionHandler"/> instance from the specified <see cref="System.Configuration.Configuration"/> object.
		/// </summary>
		/// <param name="configuration">The <see cref="System.Configuration.Configuration"/> object from which the config section will be read.</param>
		/// <returns>A <see cref="RuntimeConfigSectionHandler"/> instance.</returns>
		public static RuntimeConfigSectionHandler ReadConfiguration(System.Configuration.Configuration configuration)
		{
			// Returns null when the section is absent or of another type.
			return configuration.GetSection(SectionHandlerName) as RuntimeConfigSectionHandler;
		}

		/// <summary>
		/// Writes the <see cref="RuntimeConfigSectionHandler"/> down to the specified <see cref="XmlWriter"/>.
		/// </summary>
		/// <param name="writer">The <see cref="XmlWriter"/> to write to.</param>
		public void WriteConfiguration(XmlWriter writer)
		{
			this.SerializeElement(writer, false);
		}
	}
}
