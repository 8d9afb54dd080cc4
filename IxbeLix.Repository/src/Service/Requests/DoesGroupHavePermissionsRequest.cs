/*
 * Bundles a group identifier and a RuleUserRolePermissions value into two message body members of
 * one request; the two-argument constructor copies both as given, and the empty one leaves both at
 * their defaults.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
	[XmlType (Namespace= "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace="http://www.vendor.example/XmlSchema/Schema")]
	public class DoesGroupHavePermissionsRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier GroupId;

		[MessageBodyMember]
		public RuleUserRolePermissions Permissions;
		
		public DoesGroupHavePermissionsRequest()
		{
		}
	
		public DoesGroupHavePermissionsRequest(Identifier groupId, RuleUserRolePermissions permissions )
		{
			GroupId = groupId;
			Permissions = permissions;
		}
	}
}
