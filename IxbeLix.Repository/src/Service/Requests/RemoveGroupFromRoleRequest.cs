/*
 * Pairs a group identifier with a role identifier as two message body members; the two-argument
 * constructor assigns the group first and the role second, and checks neither value.
 */
using System.Xml.Serialization;
using System.ServiceModel;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class RemoveGroupFromRoleRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public Identifier GroupId;

		[MessageBodyMember]
		public Identifier RoleId;

		public RemoveGroupFromRoleRequest() {
		}
		public RemoveGroupFromRoleRequest(Identifier groupId, Identifier roleId) {
			this.GroupId = groupId;
			this.RoleId = roleId;
		}
	}
}
