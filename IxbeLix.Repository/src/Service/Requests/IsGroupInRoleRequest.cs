/*
 * Pairs a group identifier with a role identifier as two message body members; the constructor
 * takes the group first and the role second, and checks neither of them.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class IsGroupInRoleRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier GroupId;
		
		[MessageBodyMember]
		public Identifier RoleId;
		
		public IsGroupInRoleRequest()
		{
		}
	
		public IsGroupInRoleRequest( Identifier groupId, Identifier roleId )
		{
			GroupId = groupId;
			RoleId = roleId;
		}
	}
}
