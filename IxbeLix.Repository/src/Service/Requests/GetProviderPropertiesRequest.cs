/*
 * Carries one ProviderType value as its only message body member; the parameterless constructor
 * leaves it at that type's default, and the other stores the given value.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetProviderPropertiesRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public ProviderType ProviderType;

		public GetProviderPropertiesRequest()
		{
		}
	
		public GetProviderPropertiesRequest(ProviderType providerType)
		{
			this.ProviderType = providerType;
		}
	}
}
