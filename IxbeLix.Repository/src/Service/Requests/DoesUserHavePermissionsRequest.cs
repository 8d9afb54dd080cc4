/*
 * Bundles a user identifier and a RuleUserRolePermissions value into two message body members of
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
	public class DoesUserHavePermissionsRequest : RepositoryWebRequest
	{
		
		[MessageBodyMember]
		public Identifier UserId;

		[MessageBodyMember]
		public RuleUserRolePermissions Permissions;
		
		public DoesUserHavePermissionsRequest()
		{
		}
	
		public DoesUserHavePermissionsRequest(Identifier userId, RuleUserRolePermissions permissions )
		{
			UserId = userId;
			Permissions = permissions;
		}
	}
}
