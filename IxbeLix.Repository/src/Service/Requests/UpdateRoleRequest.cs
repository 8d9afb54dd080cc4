/*
 * Request carrying one RuleUserRole as its body; the parameterless constructor exists for
 * serializers and leaves Role null.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class UpdateRoleRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public RuleUserRole Role;

        public UpdateRoleRequest()
        {

        }

        public UpdateRoleRequest(RuleUserRole role)
        {
            Role = role;
        }
    }
}
