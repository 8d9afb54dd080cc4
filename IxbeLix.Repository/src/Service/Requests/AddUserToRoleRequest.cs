/*
 * Pairs a user identifier with a role identifier as two message body members; the constructor
 * takes the user first and the role second, matching the field order.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class AddUserToRoleRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public Identifier UserId;

		[MessageBodyMember]
		public Identifier RoleId;

		public AddUserToRoleRequest() {
		}
		public AddUserToRoleRequest(Identifier userId, Identifier roleId) {
			this.UserId = userId;
			this.RoleId = roleId;
		}
	}
}
