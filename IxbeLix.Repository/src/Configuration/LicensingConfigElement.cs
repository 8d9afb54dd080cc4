/*
 * Supplies the license folder, preferring a non-blank app setting named by
 * AppSettingConstants.LicenseFolder over the licenseFolder attribute, whose default is null.
 */
namespace IxbeLix.Repository.Configuration
{
    using System.Configuration;

    [global::System.Reflection.Obfuscation]
    internal sealed class LicensingConfigElement : ConfigurationElement
    {
        /// <summary>
        /// The element stays writable so the legacy loader can set LicenseFolder on the shared
        /// default section.
        /// </summary>
        public override bool IsReadOnly()
        {
            return false;
        }

        // Alphabetized on purpose:

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("licenseFolder", DefaultValue = null)]
        public string LicenseFolder
        {
            get
            {
                // An app setting that is only whitespace, such as "   ", counts as unset, so the
                // attribute is used instead.
                if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[AppSettingConstants.LicenseFolder]))
                {
                    return ConfigurationManager.AppSettings[AppSettingConstants.LicenseFolder];
                }

                return (string)this["licenseFolder"];
            }
            set => this["licenseFolder"] = value;
        }
    }
}
