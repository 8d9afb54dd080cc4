/*
 * Carries one user identifier as the message body; the empty constructor leaves UserId at its
 * default, and the other stores the given identifier as is.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetUserRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public IxbeLix.Security.Identifier UserId;

		public GetUserRequest()
		{
		}
	
		public GetUserRequest(IxbeLix.Security.Identifier userId)
		{
			this.UserId = userId;
		}
	}
}
