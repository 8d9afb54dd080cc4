/*
 * Wraps one guid that tags a repository message; the parameterless constructor, used for new
 * requests and by serializers, assigns a fresh random guid, while the other keeps the one given.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace IxbeLix.Repository.Service.Headers
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [Serializable]
    public class RepositoryMessageIdHeader
    {
        [MessageBodyMember]
        [XmlElement]
        public Guid Id;

        public RepositoryMessageIdHeader()
        {
            Id = Guid.NewGuid();
        }

        public RepositoryMessageIdHeader(Guid guid)
        {
            Id = guid;
        }
    }
}
