/*
 * Carries one group identifier as its only message body member; the empty constructor leaves
 * GroupId at its default, and the other stores the given identifier unchanged.
 */
using System.Xml.Serialization;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests {
    [XmlType(Namespace = "http://www.vendor.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://www.vendor.example/XmlSchema/Schema")]
    public class RemoveGroupRequest : RepositoryWebRequest {
        [MessageBodyMember]
        public IxbeLix.Security.Identifier GroupId;

        public RemoveGroupRequest() {
        }
        public RemoveGroupRequest(IxbeLix.Security.Identifier groupId) {
            this.GroupId = groupId;
        }
    }
}
