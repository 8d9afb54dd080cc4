/*
 * Holds the data cache depth. An app setting named by AppSettingConstants.DataCacheDepth overrides
 * the dataCacheDepth attribute when it parses as an int, and the attribute defaults to 1000.
 */
namespace IxbeLix.Repository.Configuration
{
    using System.Configuration;

    [global::System.Reflection.Obfuscation]
    internal sealed class CachesConfigElement : ConfigurationElement
    {
        /// <summary>
        /// Returning false keeps the element writable, so the legacy loader in
        /// RepositoryConfigSectionHandler can assign DataCacheDepth on the shared default section.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        private const int MAX_DATACACHE_DEPTH_DEFAULT = 1000;

        // Alphabetized on purpose:

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("dataCacheDepth", DefaultValue = MAX_DATACACHE_DEPTH_DEFAULT)]
        public int DataCacheDepth
        {
            get
            {
                // An app setting that is missing or does not parse, such as "abc", falls through
                // to the attribute value.
                if (int.TryParse(ConfigurationManager.AppSettings[AppSettingConstants.DataCacheDepth],
                    out var dataCacheDepth))
                {
                    return dataCacheDepth;
                }

                return (int)base["dataCacheDepth"];
            }
            set => base["dataCacheDepth"] = value;
        }
    }
}
