/*
 * Pairs a group identifier with a role identifier as two separate message body members; the
 * two-argument constructor assigns them in order, group first and role second, with no checks.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class AddGroupToRoleRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public Identifier GroupId;

		[MessageBodyMember]
		public Identifier RoleId;

		public AddGroupToRoleRequest() {
		}
		public AddGroupToRoleRequest(Identifier groupId, Identifier roleId) {
			this.GroupId = groupId;
			this.RoleId = roleId;
		}
	}
}
