using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    #region GetCheckinHistoryResponse

    /// <summary>
    /// Get Check In History response object.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
    public class GetCheckinHistoryResponse : RepositoryWebResponse
    {
        #region Response Members

        /// <summary>
        /// List of checkins.
        /// </summary>
        [MessageBodyMember]
        public Dictionary<int, CheckinInfo> Checkins = new Dictionary<int,CheckinInfo>();
        #endregion
    }

    #endregion GetCheckinHistoryResponse
}
