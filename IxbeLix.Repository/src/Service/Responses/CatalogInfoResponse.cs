/*
 * Response message carrying a CatalogInfo in its body; the parameterless constructor leaves the
 * field null until the message serializer fills it.
 */
using IxbeLix.Repository.Client;

namespace IxbeLix.Repository.Service.Responses
{
	[System.Xml.Serialization.XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	[System.ServiceModel.MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class CatalogInfoResponse : RepositoryWebResponse
	{
		[System.ServiceModel.MessageBodyMember]
		public CatalogInfo CatalogInfo;

		public CatalogInfoResponse()
		{
		}

		public CatalogInfoResponse(CatalogInfo catalogInfo)
		{
			CatalogInfo = catalogInfo;
		}
	}
}
