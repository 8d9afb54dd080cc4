/*
 * Response message that wraps an IProviderProperties in a ProviderProperties body member.
 * Properties unwraps it, and throws NullReferenceException when neither the constructor nor the
 * serializer set the field.
 */
using System.Reflection;

namespace IxbeLix.Repository.Service.Responses
{
	[System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[System.ServiceModel.MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class ProviderPropertiesResponse : RepositoryWebResponse
	{
		[Obfuscation]
		[System.ServiceModel.MessageBodyMember]
		ProviderProperties _properties;

		public IProviderProperties Properties
		{
			get { return _properties.Properties; }
		}

		public ProviderPropertiesResponse()
		{
		}

		public ProviderPropertiesResponse(IProviderProperties properties)
		{
			_properties = new ProviderProperties(properties);
		}
	}
}
