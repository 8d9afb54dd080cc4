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
	public class RemoveUserRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public IxbeLix.Security.Identifier UserId;

		public RemoveUserRequest()
		{
		}
	
		public RemoveUserRequest(IxbeLix.Security.Identifier userId)
		{
			this.UserId = userId;
		}
	}
}
