/*
 * Carries a role name string as its only message body member, the by-name counterpart of the
 * identifier-based role request; the constructor stores it unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class DoesRoleNameExistRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public string RoleName;

		public DoesRoleNameExistRequest() {
		}
		public DoesRoleNameExistRequest(string roleName) {
			this.RoleName = roleName;
		}
	}
}
