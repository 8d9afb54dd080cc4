/*
 * Request that names one configuration parameter and the value to give it, both sent as message
 * body members.
 */
using System.ServiceModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class SetConfigParamRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public string ParamName;

        [MessageBodyMember]
        public string ParamValue;

        /// <summary>
        /// Leaves both fields null; serializers use it before filling them.
        /// </summary>
        public SetConfigParamRequest()
        {

        }

        public SetConfigParamRequest(string paramName, string paramValue)
        {
            ParamName = paramName;
            ParamValue = paramValue;
        }
    }
}
