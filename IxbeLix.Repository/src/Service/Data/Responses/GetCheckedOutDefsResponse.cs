using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    #region GetCheckedOutDefsResponse

    /// <summary>
    /// Get Checked Out Defs response object.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
    public class GetCheckedOutDefsResponse : RepositoryWebResponse
    {
        #region Response Members

        /// <summary>
        /// List of checked out defs.
        /// </summary>
        [MessageBodyMember]
        public List<CheckoutInfo> Defs;
        #endregion
    }

    #endregion GetCheckedOutDefsResponse
}
