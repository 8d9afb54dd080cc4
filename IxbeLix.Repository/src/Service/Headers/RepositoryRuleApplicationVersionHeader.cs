/*
 * Carries the rule application feature version as a message body member, filled from
 * RuleApplicationDef.CurrentFeatureVersion whenever an instance is constructed.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Service.Headers
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [Serializable]
    public class RepositoryRuleApplicationVersionHeader
    {
        /// <summary>
        /// Public and writable, so a caller can replace the stamped value before the header is
        /// sent.
        /// </summary>
        [MessageBodyMember]
        [XmlElement]
        public int CurrentFeatureVersion;

        /// <summary>
        /// Stamps the sender's feature version, read from RuleApplicationDef at construction time.
        /// </summary>
        public RepositoryRuleApplicationVersionHeader()
        {
            CurrentFeatureVersion = RuleApplicationDef.CurrentFeatureVersion;
        }
    }
}
