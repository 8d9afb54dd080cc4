namespace IxbeLix.Repository.Service
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Data;

    /// <summary>
    /// Enumerable search results, an audit of search criteria, and validation methods.
    /// </summary>
    [DataContract(Namespace = Constants.DataContractNamespace)]
    public class ADSearchResults : IEnumerable<ADSearchResultInfo>
    {
        /// <summary>
        /// Both fields are serialized directly; the constructor's null checks are not run on
        /// deserialization.
        /// </summary>
        [DataMember]
        private List<ADSearchResultInfo> _searchResultEntries;

        [global::System.Reflection.Obfuscation]
        [DataMember]
        private ADSearchCriteria _criteria;

        /// <summary>
        /// Gets the list of Search results
        /// </summary>
        public List<ADSearchResultInfo> ADSearchResultEntries
        {
            get { return _searchResultEntries; }
        }

        /// <summary>
        /// Both enumerators share the same list, so changes through ADSearchResultEntries show up
        /// while iterating.
        /// </summary>
        IEnumerator<ADSearchResultInfo> IEnumerable<ADSearchResultInfo>.GetEnumerator()
        {
            return _searchResultEntries.GetEnumerator();
        }

        /// <summary>
        /// Exposes <see cref="IEnumerator"/> to provide a way to iterate through the search results.
        /// </summary>
        /// <returns>An <see cref="IEnumerator"/> that can be used to iterate through the collection.</returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return _searchResultEntries.GetEnumerator();
        }

        /// <summary>
        /// Gets the search criteria info. Mainly for auditing purposes.
        /// </summary>
        [global::System.Reflection.Obfuscation]
        internal ADSearchCriteria Criteria
        {
            get { return _criteria; }
        }

        internal ADSearchResults(List<ADSearchResultInfo> searchResultEntries, ADSearchCriteria criteria)
        {
            // Rejects nulls so enumeration never hits a null list on constructed instances.
            if (searchResultEntries == null)
                throw new ArgumentNullException(nameof(searchResultEntries));
                
            if (criteria == null)
                throw new ArgumentNullException(nameof(criteria));

            _searchResultEntries = searchResultEntries;
            _criteria = criteria;
        }
    }
}
