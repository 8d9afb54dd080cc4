/*
 * Pairs a user identifier with a role identifier as two message body members; the two-argument
 * constructor assigns the user first and the role second, and checks neither.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class RemoveUserFromRoleRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier UserId;

		[MessageBodyMember]
		public Identifier RoleId;
		
		public RemoveUserFromRoleRequest()
		{
		}
	
		public RemoveUserFromRoleRequest(Identifier userId, Identifier roleId)
		{
			UserId = userId;
			RoleId = roleId;
		}
	}
}
