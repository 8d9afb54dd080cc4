/*
 * Lets configuration elements read a setting from the Azure SDK's CloudConfigurationManager when
 * that assembly loads, and otherwise from the element's own configuration property. The assembly
 * is looked up once in the static constructor. GetAzureSdkValue then finds GetSetting by
 * reflection, so there is no compile-time reference to the SDK.
 */
namespace IxbeLix.Repository.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Reflection;

    public abstract class AzureCompatibleConfigurationElement : ConfigurationElement
    {
        private static readonly Assembly _azureConfigurationAssembly;

        private static Assembly? TryGetAzureConfigurationAssembly()
        {
            try
            {
                return Assembly.Load("Microsoft.WindowsAzure.Configuration");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// While a debugger is attached the load is skipped, so the field stays null and every
        /// lookup falls back to the configuration property.
        /// </summary>
        static AzureCompatibleConfigurationElement()
        {
            if (!Debugger.IsAttached)
            {
                _azureConfigurationAssembly = TryGetAzureConfigurationAssembly();
            }
        }

        protected object GetValue(string propertyName)
        {
            object value = GetAzureSdkValue(propertyName);

            // An SDK result that is null or empty counts as absent, so the value is read through
            // the element's indexer instead.
            if (String.IsNullOrEmpty((string)value))
            {
                value = this[propertyName];
            }

            return value;
        }

        public static string GetAzureSdkValue(string propertyName)
        {
            string value = null;

            // if we don't have the assembly then it is not windows or azure
            // this allows us to know at run time whether we're in azure...
            try
            {
                var csmType = _azureConfigurationAssembly?.GetType("Microsoft.Azure.CloudConfigurationManager");
                var getSettingMethod = csmType?.GetMethod("GetSetting");
                if (getSettingMethod != null)
                {
                    // The empty catch swallows any failure in the reflection lookup or the invoke,
                    // and value is then returned as null.
                    value = (string)getSettingMethod.Invoke(null, new object[] { propertyName });
                }
            }
            catch
            {
            }

            return value;
        }
    }
}
