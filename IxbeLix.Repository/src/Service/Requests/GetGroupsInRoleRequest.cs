/*
 * Carries one role identifier as its only message body member; the empty constructor leaves RoleId
 * at its default, and the other assigns the given identifier without any checks.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	/// <summary>
	/// gets the groups in a given role
	/// </summary>
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class GetGroupsInRoleRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier RoleId;
		
		public GetGroupsInRoleRequest()
		{
		}
	
		public GetGroupsInRoleRequest(Identifier roleId)
		{
			RoleId = roleId;
		}
	}
}
