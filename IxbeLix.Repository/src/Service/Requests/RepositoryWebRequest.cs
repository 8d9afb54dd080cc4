/*
 * Base for repository requests: the three fields travel as message headers on every derived
 * request, and the XmlInclude attributes let XmlSerializer write the listed subclasses through
 * this base type.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using IxbeLix.Repository.Service.Headers;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [Serializable]
    [XmlInclude(typeof(GetUserRequest))]
    [XmlInclude(typeof(GetServiceUserRequest))]
    public abstract class RepositoryWebRequest
    {
        [MessageHeader(Name = "RepositorySecurityHeader")]
        [XmlElement("RepositorySecurityHeader")]
        public RepositorySecurityHeader SecurityHeader;

        [MessageHeader(Name = "RepositoryMessageIdHeader")]
        [XmlElement("RepositoryMessageIdHeader")]
        public RepositoryMessageIdHeader MessageIdHeader;

        [MessageHeader(Name = "RepositoryRuleApplicationVersionHeader")]
        [XmlElement("RepositoryRuleApplicationVersionHeader")]
        public RepositoryRuleApplicationVersionHeader RuleApplicationVersionHeader;

        /// <summary>
        /// Each new request gets its own random message id and a default version header; the
        /// security header stays null until the caller sets one.
        /// </summary>
        public RepositoryWebRequest()
        {
            SecurityHeader = null;
            MessageIdHeader = new RepositoryMessageIdHeader();
            RuleApplicationVersionHeader = new RepositoryRuleApplicationVersionHeader();
        }
    }
}
