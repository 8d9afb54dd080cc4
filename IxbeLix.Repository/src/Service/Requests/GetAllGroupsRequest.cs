/*
 * Carries one boolean flag, IncludeInactive, in the message body; it defaults to false, so a
 * request built with the empty constructor sends false.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests {
	[XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
	[MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
	public class GetAllGroupsRequest : RepositoryWebRequest {
		[MessageBodyMember]
		public bool IncludeInactive;

		public GetAllGroupsRequest() {
		}
		public GetAllGroupsRequest(bool includeInactive) {
			this.IncludeInactive = includeInactive;
		}
	}
}
