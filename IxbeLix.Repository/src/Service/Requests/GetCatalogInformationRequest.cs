using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	/// <summary>
	/// The request for getting information on the repository server
	/// </summary>
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetCatalogInformationRequest : RepositoryWebRequest
	{
		public GetCatalogInformationRequest()
		{
		}
	}
}
