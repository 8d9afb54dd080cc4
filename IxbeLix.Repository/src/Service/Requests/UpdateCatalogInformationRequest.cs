/*
 * Request carrying one UpdateCatalogInformation object as its body; the parameterless constructor
 * leaves it null for serializers, the other stores the given object.
 */
using System.Xml.Serialization;
using IxbeLix.Repository.Client;
using System.ServiceModel;

namespace IxbeLix.Repository.Service.Requests
{
    [MessageContract(WrapperNamespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    [XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class UpdateCatalogInformationRequest : RepositoryWebRequest
    {
        [MessageBodyMember]
        public UpdateCatalogInformation UpdateCatalogInformation { get; set; }

        public UpdateCatalogInformationRequest()
        {

        }

        public UpdateCatalogInformationRequest(UpdateCatalogInformation updateCatalogInformation)
        {
            UpdateCatalogInformation = updateCatalogInformation;
        }
    }
}
