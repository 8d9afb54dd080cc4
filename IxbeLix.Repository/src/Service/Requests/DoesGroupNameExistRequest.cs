/*
 * Carries a group name string as its only message body member, so the lookup goes by name rather
 * than by identifier; the constructor stores the name unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class DoesGroupNameExistRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public string GroupName;

		public DoesGroupNameExistRequest() {
		}
		public DoesGroupNameExistRequest(string groupName) {
			this.GroupName = groupName;
		}
	}
}
