/*
 * Requests a def search as a message contract, carrying a list of criteria, how they are chained,
 * case sensitivity, an element-type filter and a cap on results. The parameterless constructor
 * leaves Criteria null and ResultLimit at int.MaxValue, which in practice means no cap. The
 * internal constructor sets all five members, so its callers must pass the limit explicitly.
 */
using System.Collections.Generic;
// ReSharper disable CheckNamespace
namespace IxbeLix.Repository.Service.Data.Requests
// ReSharper restore CheckNamespace
{
    // ReSharper disable PartialTypeWithSinglePart
    // ReSharper disable RedundantNameQualifier
    // ReSharper disable RedundantInternalModifier
    // ReSharper disable UnusedMember.Global
    // ReSharper disable RedundantDefaultMemberInitializer

    [System.Xml.Serialization.XmlType(Namespace="http://www.ixbelix.com/XmlSchema/Schema")]
    [System.ServiceModel.MessageContractAttribute(WrapperNamespace="http://www.ixbelix.com/XmlSchema/Schema", IsWrapped=true)]
    public class SearchRequest : IxbeLix.Repository.Service.Requests.RepositoryWebRequest {
        
        [System.ServiceModel.MessageBodyMemberAttribute]
        public List<SearchParameters> Criteria;
        
        [System.ServiceModel.MessageBodyMemberAttribute]
        public SearchChaining Chaining;
        
        [System.ServiceModel.MessageBodyMemberAttribute]
        public bool CaseSensitive;

        [System.ServiceModel.MessageBodyMemberAttribute]
        public ManagedElementFilterType Filter;

        /// <summary>
        /// Only the parameterless constructor keeps this default; the internal constructor
        /// overwrites it with whatever limit it is given.
        /// </summary>
        [System.ServiceModel.MessageBodyMemberAttribute]
        public int ResultLimit = int.MaxValue;

        public SearchRequest(){}
        
        internal SearchRequest(List<SearchParameters> criteria, SearchChaining chaining, bool caseSensitive,
            ManagedElementFilterType filter, int resultLimit) {
            this.Criteria = criteria;
            this.Chaining = chaining;
            this.CaseSensitive = caseSensitive;
            this.Filter = filter;
            this.ResultLimit = resultLimit;
        }
    }
}
