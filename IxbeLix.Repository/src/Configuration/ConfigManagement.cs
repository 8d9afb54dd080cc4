/*
 * Reads the assembly end-point settings, letting a non-blank appSettings entry under a fixed key
 * override the matching attribute on the configuration element. AppSettingConstants holds the
 * keys. Each getter of AssemblyEndPointConfigElement first looks up its key in
 * ConfigurationManager.AppSettings. It falls back to the element's own attribute, with its
 * declared default, only when that entry is missing or whitespace. Setters write only the element
 * attribute, so a non-blank app setting still wins on the next read.
 */
using System.Configuration;

namespace IxbeLix.Repository.Configuration
{
	internal static class AppSettingConstants
	{
		/// <summary>
		/// Colon-separated keys looked up in ConfigurationManager.AppSettings; the getters below
		/// read three of them.
		/// </summary>
		internal static string LicenseFolder = "ixbelix:repository:licensing:licenseFolder";
		internal static string DataCacheDepth = "ixbelix:repository:caches:dataCacheDepth";
		internal static string EndPointAssemblyPath = "ixbelix:repository:endPoints:assemblyEndPoint:endPointAssemblyPath";
        internal static string RestrictEndPointAssemblyAccess = "ixbelix:repository:endPoints:assemblyEndPoint:restrictEndPointAssemblyAccess";
        internal static string AllowedEndPointAssemblies = "ixbelix:repository:endPoints:assemblyEndPoint:allowedAssemblies";
        internal static string IgnoreCertificateValidation = "ixbelix:repository:certificateValidation:ignore";
	}

	[System.Reflection.Obfuscation]
	internal sealed class AssemblyEndPointConfigElement : ConfigurationElement
	{
        /// <summary>
        /// Defaults to EndPointAssemblies when neither the app setting nor the attribute gives a
        /// value.
        /// </summary>
        [ConfigurationProperty("endPointAssemblyPath", DefaultValue = "EndPointAssemblies")]
        public string EndPointAssemblyPath
        {
            get
            {
                string value;
                if (!string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings[AppSettingConstants.EndPointAssemblyPath]))
                {
                    value = ConfigurationManager.AppSettings[AppSettingConstants.EndPointAssemblyPath];
                }
                else
                {
                    value = (string)base["endPointAssemblyPath"];
                }
                return value;
            }
            set { base["endPointAssemblyPath"] = value; }
        }

        [ConfigurationProperty("restrictEndPointAssemblyAccess", DefaultValue = false)]
        public bool RestrictEndPointAssemblyAccess
        {
            get
            {
                string appSetting = ConfigurationManager.AppSettings[AppSettingConstants.RestrictEndPointAssemblyAccess];
                if (!string.IsNullOrWhiteSpace(appSetting))
                {
                    bool result;
                    // Parsed with bool.TryParse, which ignores case: TRUE gives true, while yes or
                    // 1 makes the getter throw ConfigurationErrorsException instead of falling
                    // back to the attribute.
                    if (bool.TryParse(appSetting, out result))
                    {
                        return result;
                    }
                    else
                    {
                        throw new ConfigurationErrorsException("App setting '" + AppSettingConstants.RestrictEndPointAssemblyAccess + "' must be 'true' or 'false', but was '" + appSetting + "'.");
                    }
                }
                else
                {
                    return (bool)base["restrictEndPointAssemblyAccess"];
                }
            }
            set { base["restrictEndPointAssemblyAccess"] = value; }
        }

        /// <summary>
        /// A blank app setting falls back to the attribute, whose default is the empty string; the
        /// text is returned as it stands.
        /// </summary>
        [ConfigurationProperty("allowedAssemblies", DefaultValue = "")]
        public string AllowedAssemblies
        {
            get
            {
                string appSetting = ConfigurationManager.AppSettings[AppSettingConstants.AllowedEndPointAssemblies];
                if (!string.IsNullOrWhiteSpace(appSetting))
                {
                    return appSetting;
                }
                else
                {
                    return (string) base["allowedAssemblies"];
                }
            }
            set { base["allowedAssemblies"] = value; }
        }
        
        /// <summary>
        /// This is a work-around to prevent XmlSerializer methods from blowing up unexpectedly
        /// for auto-generated proxies. I have found no other way to get these objects to serialize
        /// properly even though the default assembly XML config was more or less correct.
        /// 
        /// It is logically equivalent defining a readonly property named "IsReadOnly" below and setting
        /// it to false.
        /// </summary>
        public override bool IsReadOnly() { return false; }

		/// <summary>
		/// Required by the Configuration Manager -- do not remove.
		/// </summary>
		public AssemblyEndPointConfigElement()
		{ }
	}
}
