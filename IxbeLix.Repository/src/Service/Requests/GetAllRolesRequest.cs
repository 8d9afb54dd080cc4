/*
 * Declares no message body members of its own, so the request adds nothing beyond its base type
 * and attributes.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetAllRolesRequest : RepositoryWebRequest
	{

		public GetAllRolesRequest()
		{
		}
	}
}
