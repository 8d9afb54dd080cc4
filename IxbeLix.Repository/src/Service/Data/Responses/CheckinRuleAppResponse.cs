using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ServiceModel;

using IxbeLix.Repository.Service.Responses;

namespace IxbeLix.Repository.Service.Data.Responses
{
    #region CheckinRuleAppResponse

    /// <summary>
    /// Represents a Web Service response from a Checkin Rule App request.
    /// </summary>
    [XmlType(Namespace = "http://schemas.example/XmlSchema/Schema")]
    [MessageContract(WrapperNamespace = "http://schemas.example/XmlSchema/Schema")]
    public class CheckinRuleAppResponse : RepositoryWebResponse
    {
        /// <summary>
        /// Rule app XML.
        /// </summary>
        [MessageBodyMember]
        public DefXml RuleAppXml = DefXml.None;

		/// <summary>
		/// Collection of session guids mapped to bound def guids.
		/// </summary>
		[MessageBodyMember]
		public IDictionary<Guid, Guid> DefsWithNewGuids = new Dictionary<Guid, Guid>();
    }

    #endregion CheckinRuleAppResponse
}
