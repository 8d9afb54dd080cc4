using System.ServiceModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ValidatePermissionsRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public RuleApplicationDef RuleApp;

        /// <summary>
        /// Parameterless constructor is needed by the serializers; RuleApp stays null.
        /// </summary>
        public ValidatePermissionsRequest()
        { }

        public ValidatePermissionsRequest(RuleApplicationDef ruleApp)
        {
            RuleApp = ruleApp;
        }
    }
}
