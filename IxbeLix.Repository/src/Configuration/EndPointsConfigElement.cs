/*
 * Maps the optional assemblyEndPoint child of endPoints to an AssemblyEndPointConfigElement.
 * RepositoryConfig reads the end point assembly path, the access restriction and the allow-list
 * from that element.
 */
namespace IxbeLix.Repository.Configuration
{
    using System.Configuration;

    [global::System.Reflection.Obfuscation]
    internal sealed class EndPointsConfigElement : ConfigurationElement
    {
        // Alphabetized on purpose:

        [global::System.Reflection.Obfuscation]
        [ConfigurationProperty("assemblyEndPoint", IsRequired = false)]
        public AssemblyEndPointConfigElement AssemblyEndPoint
        {
            get => (AssemblyEndPointConfigElement)this["assemblyEndPoint"];
            set => this["assemblyEndPoint"] = value;
        }
    }
}
