/*
 * Carries a user name string as its only message body member, the by-name counterpart of the
 * identifier-based user request; the constructor stores it unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class DoesUserNameExistRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public string UserName;

		public DoesUserNameExistRequest() {
		}
		public DoesUserNameExistRequest(string userName) {
			this.UserName = userName;
		}
	}
}
