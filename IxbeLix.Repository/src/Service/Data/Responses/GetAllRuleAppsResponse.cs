using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    #region GetAllRuleappsResponse

    /// <summary>
    /// Response object returned to client during a GetAll operation.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
    public class GetAllRuleappsResponse : RepositoryWebResponse
    {
        #region Response Members

        /// <summary>
        /// List of rule applications found in the repository.
        /// </summary>
        [MessageBodyMember]
        public List<DefInfo> RuleApps;
        #endregion
    }

    #endregion RuleappsResponse
}
