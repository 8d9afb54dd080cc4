using System.ServiceModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ValidatePermissionsRequest : RepositoryWebRequest
    {
        [XmlIgnore]
        public RuleApplicationDef RuleApp;

        /// <summary>
        /// The rule application goes on the wire as its XML (its object graph holds cycles): the
        /// serializer reads this getter when sending and calls the setter when receiving.
        /// </summary>
        [MessageBodyMember]
        public string RuleAppXml
        {
            get { return RuleApp == null ? null : RuleApp.GetXml(); }
            set { RuleApp = value == null ? null : RuleApplicationDef.LoadXml(value); }
        }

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
