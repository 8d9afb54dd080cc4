namespace IxbeLix.Repository.Configuration
{
    using System.Configuration;

    [global::System.Reflection.Obfuscation]
    internal sealed class CertificateValidationConfigElement : ConfigurationElement
    {
        public override bool IsReadOnly()
        {
            return false;
        }

        // Alphabetized on purpose:

        /// <summary>
        /// Indicates whether certificate chain validation should be ignored.
        /// WARNING! Disabling certificate validation, especially in production scenarios, leaves communications
        /// subject to man-in-the-middle attacks. ALWAYS install and configure proper, properly-chained certificates
        /// on the repository service instead of disabling this.
        /// Defaults to false.
        /// </summary>
        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("ignore", DefaultValue = false)]
        public bool Ignore
        {
            get
            {
                // A parsable app setting overrides the config attribute, so "true" in app settings
                // disables validation even when the element says false.
                if (bool.TryParse(ConfigurationManager.AppSettings[AppSettingConstants.IgnoreCertificateValidation],
                    out var ignore))
                {
                    return ignore;
                }

                return (bool)this["ignore"];
            }
            set => this["ignore"] = value;
        }
    }
}
