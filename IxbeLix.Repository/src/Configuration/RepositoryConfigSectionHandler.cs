/*
 * Loads the "ixbelix.repository" configuration section once and exposes it through Config.
 * GetSection reads the section with ConfigurationManager while a temporary AssemblyResolve handler
 * is attached. When the section is absent or empty, or malformed with suppression on, GetSection
 * returns a shared default instance filled from legacy appSettings keys. The load runs in the
 * initializer of the nested ConfigSectionInitializer, and Config unwraps a RuleException from the
 * resulting TypeInitializationException. The section can also be read from a Configuration object
 * or an XmlReader and written to an XmlWriter.
 */
namespace IxbeLix.Repository.Configuration
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using IxbeLix.Common.Configuration;
    using IxbeLix.Repository.EndPoints;

    /// <summary>
    /// Handles the IxbeLix Repository web service config elements.
    /// </summary>
    public sealed class RepositoryConfigSectionHandler : ConfigurationSection, IConfigSectionHandler
    {
        /// <summary>
        /// The getter writes into and returns the single shared _defaultConfigSection, so each
        /// access reapplies the legacy keys to the same instance. It relies on the Licensing,
        /// EndPoints and Caches elements being writable.
        /// </summary>
        static RepositoryConfigSectionHandler DefaultConfigSectionWithLegacyAppSettingsLoaded
        {
            get
            {
                try
                {
                    // Code inspections indicate that this is used to avoid a null reference, but it's really for priming the ConfigurationManager.
                    // ReSharper disable once UnusedVariable
                    var _ = ConfigurationManager.AppSettings["test"];
                }
                catch (ConfigurationErrorsException)
                {
                    // When appSettings cannot be read, the defaults are returned without any
                    // legacy keys applied.
                    Global.Log.LogWarning(typeof(RepositoryConfigSectionHandler).FullName, "AppSettings Section missing or malformed. Using new configuration section with defaults.");
                    return _defaultConfigSection;
                }

                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["IxbeLix.Licensing.LicenseFolder"]))
                {
                    _defaultConfigSection.Licensing.LicenseFolder = ConfigurationManager.AppSettings["IxbeLix.Licensing.LicenseFolder"];
                }
                // The prefixed key wins, and DefaultEndPointAssembliesDir is read only when the
                // prefixed key is missing or empty.
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["IxbeLix.DefaultEndPointAssembliesDir"]))
                {
                    _defaultConfigSection.EndPoints.AssemblyEndPoint.EndPointAssemblyPath = ConfigurationManager.AppSettings["IxbeLix.DefaultEndPointAssembliesDir"];
                }
                else if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultEndPointAssembliesDir"]))
                {
                    _defaultConfigSection.EndPoints.AssemblyEndPoint.EndPointAssemblyPath = ConfigurationManager.AppSettings["DefaultEndPointAssembliesDir"];
                }
                if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["DefaultDataCacheDepth"]))
                {
                    // Convert.ToInt32 throws FormatException for a non-numeric value such as
                    // "abc", and this getter does not catch it.
                    _defaultConfigSection.Caches.DataCacheDepth = Convert.ToInt32(ConfigurationManager.AppSettings["DefaultDataCacheDepth"]);
                }

                return _defaultConfigSection;
            }
        }

        /// <summary>
        /// Names the four legacy appSettings keys that the default-section getter copies into the
        /// section.
        /// </summary>
        public static readonly string[] LegacyAppSettingsUpgraded = { "IxbeLix.Licensing.LicenseFolder", "IxbeLix.DefaultEndPointAssembliesDir", "DefaultEndPointAssembliesDir", "DefaultDataCacheDepth" };

        /// <summary>
        /// This one instance is shared by every fallback path, so values written into it are seen
        /// by all of them.
        /// </summary>
        private static readonly RepositoryConfigSectionHandler _defaultConfigSection = new RepositoryConfigSectionHandler();

        public const string SectionHandlerName = "ixbelix.repository";

        /// <summary>
        /// Because the constructor is private, other code in the program obtains instances only
        /// through Config, ReadConfiguration or Deserialize.
        /// </summary>
        private RepositoryConfigSectionHandler()
        {
        }

        private static RepositoryConfigSectionHandler GetSection(bool suppressExceptionOnMalformedConfigurationSection)
        {
            try
            {
                // The handler is attached only while the section is read, so that assembly names
                // requested during type loading resolve to assemblies already loaded in the
                // AppDomain. The finally block detaches it even when GetSection throws.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                RepositoryConfigSectionHandler section;
                try
                {
                    section = (RepositoryConfigSectionHandler)ConfigurationManager.GetSection(SectionHandlerName);
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= CurrentDomain_AssemblyResolve;
                }

                // The RepositoryConfigSectionHandler won't be null, if one is specified in the web.config, even if its definition is empty.
                // If the RepositoryConfigSectionHandler is empty (ElementInformation.IsPresent is false) we will return a default instance + legacy AppSettings.
                if (section == null || !section.ElementInformation.IsPresent)
                {
                    // The missing or empty section is logged at debug level only, not as a
                    // warning.
                    Global.Log.LogDebugMessage(typeof(RepositoryConfigSectionHandler).FullName, "Configuration Section '<ixbelix.repository/>' missing. Using new configuration section with defaults + legacy AppSettings instead.");
                    // This returns the shared default instance, not a new one.
                    section = DefaultConfigSectionWithLegacyAppSettingsLoaded;
                }

                return section;
            }
            catch (ConfigurationErrorsException ccex)
            {
                // Config calls GetSection(false), so for the cached section a malformed
                // configuration always surfaces as the RuleException below.
                if (suppressExceptionOnMalformedConfigurationSection)
                {
                    Global.Log.LogWarning(typeof(RepositoryConfigSectionHandler).FullName,
                        $"Configuration Section '<{SectionHandlerName}/>' malformed. Exceptions are suppressed, therefore using new configuration section with defaults + legacy AppSettings instead. Exception: {ccex}");
                    return DefaultConfigSectionWithLegacyAppSettingsLoaded;
                }

                // If there is an actual configuration error throw our own Common Code exception.
                // Here we can pass along meaningful error messages related to configuration instead of nondescriptive InnerExceptions.
                throw new Common.Exceptions.RuleException("Error reading configuration from '" + ccex.Filename + "'. " +
                                                    "Expecting a well-formed ConfigurationSection '<ixbelix.repository/>':"
                                                    + Environment.NewLine + " "
                                                    + ccex.Message, ccex);
            }
        }

        private static Assembly? CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var name = args.Name.Contains(",") ? args.Name.Substring(0, args.Name.IndexOf(',')) : args.Name;
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == name)
                    return assembly;
            }
            return null;
        }

        /// <summary>
        /// The runtime runs this class's initializer once, so GetSection(false) runs once and its
        /// result is shared. If that initializer throws, every later access throws
        /// TypeInitializationException again.
        /// </summary>
        private static class ConfigSectionInitializer
        {
            internal static readonly RepositoryConfigSectionHandler ConfigHolder = GetSection(false);
        }
        internal static RepositoryConfigSectionHandler Config
        {
            get
            {
                try
                {
                    // The first access triggers the load through the nested class's static field.
                    return ConfigSectionInitializer.ConfigHolder;
                }
                catch (TypeInitializationException initException)
                {
                    // Code inspections indicate that this doesn't work, but it actually does.
                    // ReSharper disable once PossibleUnintendedReferenceComparison
                    // ReSharper disable once UseNegatedPatternMatching
                    if (initException.InnerException is Common.Exceptions.RuleException ruleException)
                    {
                        // Rethrow the actual cause of the TypeInitializationException, our RuleException.
                        throw ruleException;
                    }

                    // Any other initializer failure is rethrown unchanged as the
                    // TypeInitializationException.
                    throw;
                }
            }
        }

        /// <summary>
        /// Explicitly reads the values of the web service config section
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public static RepositoryConfigSectionHandler ReadConfiguration(Configuration configuration)
        {
            // Because of the as cast, this returns null when the section is missing or has another
            // type. It reads from the given Configuration, not from the cached Config.
            return configuration.GetSection(SectionHandlerName) as RepositoryConfigSectionHandler;
        }

        public void WriteConfiguration(XmlWriter writer)
        {
            // SerializeElement writes the section's attributes and child elements to the writer.
            SerializeElement(writer, false);
        }

        internal void ReadConfiguration(XmlReader reader)
        {
            // DeserializeElement fills this instance from the reader. Deserialize uses it on a
            // fresh instance.
            DeserializeElement(reader, false);
        }

        // Alphabetized on purpose:

        #region Elements

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("endPoints", IsRequired = false)]
        internal EndPointsConfigElement EndPoints
        {
            // These four element properties are optional. RepositoryConfig and the legacy loader
            // chain through them without null checks.
            get => (EndPointsConfigElement)this["endPoints"];
            set => this["endPoints"] = value;
        }

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("licensing", IsRequired = false)]
        internal LicensingConfigElement Licensing
        {
            get => (LicensingConfigElement)this["licensing"];
            set => this["licensing"] = value;
        }

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("caches", IsRequired = false)]
        internal CachesConfigElement Caches
        {
            get => (CachesConfigElement)this["caches"];
            set => this["caches"] = value;
        }

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("certificateValidation", IsRequired = false)]
        internal CertificateValidationConfigElement CertificateValidation
        {
            get => (CertificateValidationConfigElement)this["certificateValidation"];
            set => this["certificateValidation"] = value;
        }

        #endregion

        internal static RepositoryConfigSectionHandler Deserialize(XmlReader reader)
        {
            // The fresh instance is separate from both the shared default and the cached Config.
            var result = new RepositoryConfigSectionHandler();
            result.ReadConfiguration(reader);
            return result;
        }
    }
}
