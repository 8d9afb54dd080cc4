/*
 * Wraps an IProviderProperties for data-contract serialization. The KnownType attributes let the
 * serializer handle the Properties field when it holds an AuthenticationProviderProperties or a
 * RepositoryProviderProperties.
 */
namespace IxbeLix.Repository.Service
{
    using System.Runtime.Serialization;

    [DataContract(Namespace=Constants.DataContractNamespace)]
    [KnownType(typeof(AuthenticationProviderProperties))]
    [KnownType(typeof(RepositoryProviderProperties))]
    public class ProviderProperties
    {
        [DataMember]
        public IProviderProperties Properties;

        public ProviderProperties(IProviderProperties properties)
        {
            this.Properties = properties;
        }
    }
}
