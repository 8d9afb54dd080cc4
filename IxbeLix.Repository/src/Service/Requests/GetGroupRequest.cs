/*
 * Carries one group identifier as the message body; the empty constructor leaves GroupId at its
 * default, and the other stores the given identifier as is.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetGroupRequest : RepositoryWebRequest
	{
			
		[MessageBodyMember]
		public IxbeLix.Security.Identifier GroupId;

		public GetGroupRequest()
		{
		}
	
		public GetGroupRequest(IxbeLix.Security.Identifier groupId)
		{
			this.GroupId = groupId;
		}
	}
}
