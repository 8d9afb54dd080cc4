/*
 * Loads the authoring settings section once and exposes it through a lazily built singleton.
 * Config reads a nested static holder whose initializer calls GetSection(false). GetSection
 * briefly hooks assembly resolution while the configuration system reads the section. When the
 * section is absent, it falls back to one shared default instance, filled from legacy appSettings
 * keys where they are present. A malformed section becomes a RuleException, which Config unwraps
 * from the TypeInitializationException raised by the holder. Three element classes map XML
 * attributes to typed properties with defaults.
 */
#region Using Directives
using System;
using System.Configuration;
using System.Reflection;
using System.Xml;
using IxbeLix.Common;
using IxbeLix.Common.Configuration;
using IxbeLix.Common.Exceptions;
#endregion

namespace IxbeLix.Authoring.Configuration
{
   /// <summary>
   /// Configuration section &lt;<c>ixbelix.authoring</c>&gt;<br/>
   /// Represents the XML configuration settings supported by the IxbeLix Authoring environment.<br/>
   /// </summary>
   /// <remarks>
   /// Use single property notation to view or alter a single setting, eg; AuthoringConfigSectionHandler.Config.CatalogClient.CatalogServiceUri<br/>
   /// Settings should be qualified as being IxbeLix settings and managed in your app.config file similar to this;
   /// <code>
   ///   <configuration>
   ///    <configSections>
   ///      <section name="ixbelix.authoring" type="IxbeLix.Authoring.Configuration.AuthoringConfigSectionHandler, IxbeLix.Repository" />
   ///    </configSections>
   ///    <ixbelix.authoring>
   ///      <catalogClient catalogServiceUri="http://localhost/RuleAuthoringWebApi" defaultLoginName="John Doe" proxyCacheEnabled="true" />
   ///      <ruleEngineClient ruleEngineServiceUri="http://localhost/RuleEngineWebApi"/>
   ///    </ixbelix.authoring>
   ///  </configuration>
   /// </code>
   /// </remarks>
   public sealed class AuthoringConfigSectionHandler : ConfigurationSection, IConfigSectionHandler
   {
      /// <summary>
      /// If the legacy configuration section &lt;<c>AuthoringConfigSectionHandler.SectionHandlerName</c>/&gt;, is missing or malformed, then the legacy
      /// &lt;AppSettings/&gt; will used to provide the relevant settings. Other settings revert to defaults.<br/>
      /// See <see cref="LegacyAppSettingsUpgraded"/>, for the settings which can be sourced.
      /// </summary>
      private static AuthoringConfigSectionHandler DefaultConfigSectionWithLegacyAppSettingsLoaded
      {
         // Each call mutates and returns the same static default instance, so values copied by an
         // earlier call stay on it. A legacy key only overrides its property when the value is
         // non-empty.
         get
         {
            // Reading any key forces appSettings to be parsed, so a broken config file surfaces
            // here rather than in the lookups below.
            try
            {
               // will Throw an exception if the AppSettings config section isn't properly setup.
               var readCatalog = ConfigurationManager.AppSettings["test"];
            }
            catch (ConfigurationErrorsException)
            {
               Repository.Global.Log.LogWarning(typeof(AuthoringConfigSectionHandler).FullName,
                  $"AppSettings Section missing or malformed. Using new configuration section with defaults.");
               // No legacy values are applied on this path, so the element defaults hold: null
               // service URIs and returnDetailStatisticsInfo true.
               return _defaultConfigSection;
            }

            // The key positions are fixed by LegacyAppSettingsUpgraded: index 0 feeds the catalog
            // URI, 1 the engine URI, 2 the login name and 3 the statistics flag.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[0]]))
            {
               _defaultConfigSection.CatalogClient.CatalogServiceUri = ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[0]];
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[1]]))
            {
               _defaultConfigSection.RuleEngineClient.RuleEngineServiceUri = ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[1]];
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[2]]))
            {
               _defaultConfigSection.CatalogClient.DefaultLoginName = ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[2]];
            }

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[3]]))
            {
               // Convert.ToBoolean accepts "true" or "false" in any letter case. Other text throws
               // a FormatException, which is not caught in this getter.
               _defaultConfigSection.RuleEngineClient.ReturnDetailStatisticsInfo = Convert.ToBoolean((ConfigurationManager.AppSettings[LegacyAppSettingsUpgraded[3]]));
            }

            return _defaultConfigSection;
         }
      }

      /// <summary>
      /// Entries are read by position in DefaultConfigSectionWithLegacyAppSettingsLoaded, so
      /// reordering them changes which property each legacy key sets.
      /// </summary>
      public static readonly string[] LegacyAppSettingsUpgraded = { "IxbeLix.RuleRepositoryServiceUri", "IxbeLix.RuleEngineServiceUri", "IxbeLix.RuleRepositoryServiceDefaultLoginName",
                                                                    "IxbeLix.TesterIncludeDetailStats", "IxbeLix.MaxObjectGraph"};

      /// <summary>
      /// Declared after LegacyAppSettingsUpgraded, so static fields initialize in that order. The
      /// fallback getters populate this instance instead of building a new one.
      /// </summary>
      private static readonly AuthoringConfigSectionHandler _defaultConfigSection = new AuthoringConfigSectionHandler();

      /// <summary>
      /// Used both for the ConfigurationManager lookup and in log and error text. It must match the
      /// name registered under configSections.
      /// </summary>
      public const string SectionHandlerName = "ixbelix.authoring";

      /// <summary>
      /// The fallback code writes through this getter on the default instance, relying on the base
      /// indexer returning an element object that carries default values.
      /// </summary>
      [ConfigurationProperty("ruleEngineClient")]
      [Obfuscation]
      internal RuleEngineClientConfigElement RuleEngineClient
      {
         get
         {
            return ((RuleEngineClientConfigElement)(base["ruleEngineClient"]));
         }
         set
         {
            base["ruleEngineClient"] = value;
         }
      }

      [ConfigurationProperty("catalogClient")]
      [Obfuscation]
      internal CatalogClientConfigElement CatalogClient
      {
         get
         {
            return ((CatalogClientConfigElement)(base["catalogClient"]));
         }
         set
         {
            base["catalogClient"] = value;
         }
      }

      [ConfigurationProperty("tracing")]
      [Obfuscation]
      internal TracingConfigElement Tracing
      {
         get
         {
            return ((TracingConfigElement)(base["tracing"]));
         }
         set
         {
            base["tracing"] = value;
         }
      }

      /// <summary>
      /// Private, so no code outside this class can create instances.
      /// </summary>
      private AuthoringConfigSectionHandler() { }

      /// <summary>
      /// Returns the file's section when it is present. Otherwise it returns the legacy-filled
      /// default. A ConfigurationErrorsException either becomes a RuleException or, when
      /// suppression is requested, also yields the default.
      /// </summary>
      private static AuthoringConfigSectionHandler GetSection(bool suppressExceptionOnMalformedConfigurationSection)
      {
         try
         {
            // The handler is attached only around the GetSection call. The finally block detaches
            // it even when reading throws.
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AuthoringConfigSectionHandler configSection;
            try { configSection = (AuthoringConfigSectionHandler) ConfigurationManager.GetSection(AuthoringConfigSectionHandler.SectionHandlerName); }
            finally { AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve; }

            // Section missing, so therefore we look for the legacy AppSettings
            if (configSection == null || // It's okay. It doesn't exist.
                !configSection.ElementInformation.IsPresent)
            {
               Repository.Global.Log.LogDebugMessage(typeof(AuthoringConfigSectionHandler).FullName, 
                  $"Configuration Section '<{AuthoringConfigSectionHandler.SectionHandlerName}/>' missing. Using new configuration section with defaults + legacy AppSettings instead.");
               configSection = DefaultConfigSectionWithLegacyAppSettingsLoaded; // There are no settings, so we use the values from the AppSettings instead.
            }

            return configSection;
         }
         catch (ConfigurationErrorsException e)
         {
            // If we can not have exceptions suppressed, then pass the exception to the caller.
            if (!suppressExceptionOnMalformedConfigurationSection)
            {
               // The message includes the offending file name and the expected section name, and
               // the original exception is kept as the inner exception.
               throw new RuleException("Error reading configuration from '" + e.Filename + "'. Expecting a well-formed ConfigurationSection '" + "<" + AuthoringConfigSectionHandler.SectionHandlerName + "/>':" +
                                       Environment.NewLine + " " + e.Message, e);
            }

            Repository.Global.Log.LogWarning(typeof(AuthoringConfigSectionHandler).FullName,
               $"Configuration Section '<{AuthoringConfigSectionHandler.SectionHandlerName}/>' malformed. Exceptions are suppressed, therefore using new configuration section with defaults + legacy AppSettings instead. Exception: {e}");
            // Any legacy appSettings still apply on this path, unless appSettings itself is also
            // unreadable.
            return DefaultConfigSectionWithLegacyAppSettingsLoaded;
         }
      }

      /// <summary>
      /// Matches loaded assemblies by simple name only, ignoring version and culture. For example,
      /// "IxbeLix.Repository, Version=…, Culture=neutral" is cut at the first comma to
      /// "IxbeLix.Repository". The first loaded assembly with that name is returned.
      /// </summary>
      private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
      {
         var assemblyName = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name;
         foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
         {
            if (asm.GetName().Name == assemblyName)
               return asm;
         }
         // Returning null lets the runtime continue with its normal load failure.
         return null;
      }

      /// <summary>
      ///  Singleton instance containing the IxbeLix configuration settings.
      /// </summary>
      [Obfuscation]
      internal static AuthoringConfigSectionHandler Config
      {
         get
         {
            // The holder's initializer runs GetSection once, and its result is kept for the life
            // of the process.
            try { return ConfigSectionInitializer.ConfigHolder; }
            catch (TypeInitializationException e)
            {
               // Rethrows the RuleException from GetSection so callers see the configuration error
               // directly. Any other initialization failure keeps its TypeInitializationException
               // wrapper.
               if (e.InnerException is RuleException) throw e.InnerException;
               throw;
            }
         }
      }

      /// <summary>
      /// Gets the AuthoringConfigSectionHandler object from a .Net configuration object.
      /// </summary>
      /// <param name="configuration">The .Net Configuration object</param>
      /// <returns>The AuthoringConfigSectionHandler</returns>
      public static AuthoringConfigSectionHandler ReadConfiguration(
            System.Configuration.Configuration configuration)
      {
         // No legacy fallback applies here. The `as` cast yields null when the section is missing
         // or has another type.
         return configuration.GetSection(AuthoringConfigSectionHandler.SectionHandlerName) as AuthoringConfigSectionHandler;
      }

      public void WriteConfiguration(XmlWriter writer)
      {
         // Passing false to SerializeElement writes the full element rather than collection keys
         // only.
         SerializeElement(writer, false);
      }

      private static class ConfigSectionInitializer
      {
         /// <summary>
         /// Called with false, so a malformed section throws instead of falling back.
         /// </summary>
         internal readonly static AuthoringConfigSectionHandler ConfigHolder = GetSection(false);
      }
   }

   /// <summary>
   /// Holds the catalogClient attributes. CatalogServiceUri and DefaultLoginName can also be set
   /// from the legacy keys.
   /// </summary>
   [Obfuscation]
   internal sealed class CatalogClientConfigElement : ConfigurationElement
   {
      /// <summary>
      /// DefaultValue null means an omitted attribute reads back as null, not an empty string.
      /// </summary>
      [ConfigurationProperty("catalogServiceUri", DefaultValue = null)]
      [Obfuscation]
      public string CatalogServiceUri
      {
         get
         {
            return ((string)(this["catalogServiceUri"]));
         }
         set
         {
            this["catalogServiceUri"] = value;
         }
      }

      [ConfigurationProperty("defaultLoginName", DefaultValue = null)]
      [Obfuscation]
      public string DefaultLoginName
      {
         get
         {
            return ((string)(this["defaultLoginName"]));
         }
         set
         {
            this["defaultLoginName"] = value;
         }
      }

      [ConfigurationProperty("defaultUseCentralizedAuthentication", DefaultValue = false)]
      [Obfuscation]
      public bool DefaultUseCentralizedAuthentication
      {
         get
         {
            return ((bool)(this["defaultUseCentralizedAuthentication"]));
         }
         set
         {
            this["defaultUseCentralizedAuthentication"] = value;
         }
      }

      /// <summary>
      /// The string default is converted as a TimeSpan, so an omitted attribute gives 1 hour 30
      /// minutes.
      /// </summary>
      [ConfigurationProperty("upgraderTimeout", DefaultValue = "01:30:00")]
      [Obfuscation]
      public TimeSpan UpgraderTimeout
      {
         get { return (TimeSpan)(this["upgraderTimeout"]); }
         set { this["upgraderTimeout"] = value; }
      }
   }

   /// <summary>
   /// Holds the ruleEngineClient attributes. Both can also be set from the legacy keys.
   /// </summary>
   [Obfuscation]
   internal sealed class RuleEngineClientConfigElement : ConfigurationElement
   {
      [ConfigurationProperty("ruleEngineServiceUri", DefaultValue = null)]
      [Obfuscation]
      public string RuleEngineServiceUri
      {
         get
         {
            return ((string)(this["ruleEngineServiceUri"]));
         }
         set
         {
            this["ruleEngineServiceUri"] = value;
         }
      }

      /// <summary>
      /// Defaults to true. The legacy IxbeLix.TesterIncludeDetailStats key only changes it when set
      /// to a non-empty value.
      /// </summary>
      [ConfigurationProperty("returnDetailStatisticsInfo", DefaultValue = true)]
      [Obfuscation]
      public bool ReturnDetailStatisticsInfo
      {
         get
         {
            return ((bool)(this["returnDetailStatisticsInfo"]));
         }
         set
         {
            this["returnDetailStatisticsInfo"] = value;
         }
      }
   }

   /// <summary>
   /// Holds the tracing attributes. No legacy key feeds this element.
   /// </summary>
   [Obfuscation]
   internal sealed class TracingConfigElement : ConfigurationElement
   {
      /// <summary>
      /// In "30.00:00:00", the part before the dot counts days, so the default interval is 30 days.
      /// </summary>
      [ConfigurationProperty("logFileCleanUpInterval", DefaultValue = "30.00:00:00")]
      [Obfuscation]
      public TimeSpan LogFileCleanUpInterval
      {
         get { return (TimeSpan)(this["logFileCleanUpInterval"]); }
         set { this["logFileCleanUpInterval"] = value; }
      }
   }
}
