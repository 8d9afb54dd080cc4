using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository;
using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    #region GetRuleAppRefreshInfoResponse

    /// <summary>
    /// Rule app response object.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
    public class GetRuleAppRefreshInfoResponse : RepositoryWebResponse
    {
        #region Response Members

        /// <summary>
        /// Rule app info.
        /// </summary>
        [MessageBodyMember]
        public RuleAppInfo AppInfo;

        /// <summary>
        /// List of defs in a rule app.
        /// </summary>
        [MessageBodyMember]
        public RuleApplicationDefInfo DefInfos;

        /// <summary>
        /// Checked out Rule App defs, keyed by def guid.
        /// </summary>
        [MessageBodyMember]
        public IDictionary<Guid, DefInfo> CheckedOutDefs;

        /// <summary>
        /// List of updated defs.
        /// </summary>
        [MessageBodyMember]
        public IEnumerable<Def> RefreshedDefs;

        /// <summary>
        /// List of schema guids.
        /// </summary>
        [MessageBodyMember]
        public IEnumerable<Guid> SchemaGuids;
        #endregion
    }

    #endregion GetRuleAppRefreshInfoResponse
}
