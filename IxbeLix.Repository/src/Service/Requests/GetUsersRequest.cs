/*
 * Carries an array of user identifiers as one message body member; the constructor stores the
 * array reference itself, so later changes to that array show in the request.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetUsersRequest : RepositoryWebRequest
	{
		[MessageBodyMember]
		public IxbeLix.Security.Identifier[] UserIds;

		public GetUsersRequest()
		{
		}
	
		public GetUsersRequest(IxbeLix.Security.Identifier[] userIds)
		{
			this.UserIds = userIds;
		}
	}
}
