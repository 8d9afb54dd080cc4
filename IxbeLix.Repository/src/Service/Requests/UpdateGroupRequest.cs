/*
 * Request carrying a RuleGroup to update; XmlInclude registers RuleServiceUser so XmlSerializer
 * accepts instances of it found in the request.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlInclude(typeof(RuleServiceUser))]
    public class UpdateGroupRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public RuleGroup Group;

        public UpdateGroupRequest()
        {

        }

        public UpdateGroupRequest(RuleGroup group)
        {
            Group = group;
        }
    }
}
