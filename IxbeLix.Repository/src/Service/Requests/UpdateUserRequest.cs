/*
 * Request carrying one RuleUser to update; XmlInclude registers RuleServiceUser so XmlSerializer
 * accepts an instance of it in the request.
 */
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Security;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlInclude(typeof(RuleServiceUser))]
    public class UpdateUserRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public RuleUser User;

        public UpdateUserRequest()
        {
        }

        public UpdateUserRequest(RuleUser user)
        {
            User = user;
        }
    }
}
