/*
 * Carries an array of group identifiers as one message body member; the constructor stores the
 * array reference itself, so later changes to that array show in the request.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetGroupsRequest : RepositoryWebRequest
	{
			
		[MessageBodyMember]
		public IxbeLix.Security.Identifier[] GroupIds;

		public GetGroupsRequest()
		{
		}
	
		public GetGroupsRequest(IxbeLix.Security.Identifier[] userIds)
		{
			this.GroupIds = userIds;
		}
	}
}
