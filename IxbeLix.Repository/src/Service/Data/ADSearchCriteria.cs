/*
 * Carries a search string and a list of filter types as a data contract. Both properties are
 * read-only and the private fields are the serialized members, so SetupQuery is how callers fill
 * an instance and deserialization restores it.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace IxbeLix.Repository.Service.Data
{
    [DataContract(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
    public class ADSearchCriteria
    {
        [DataMember,Obfuscation]
        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }
        }

        [DataMember, Obfuscation]
        private List<ADFilterType> _searchType;

        public List<ADFilterType> SearchType
        {
            get
            {
                return _searchType;
            }
        }

        /// <summary>
        /// Stores the caller's list reference rather than a copy, so later changes to that list
        /// show through SearchType; null arguments are not checked.
        /// </summary>
        public static ADSearchCriteria SetupQuery(string searchString, List<ADFilterType> filterTypes)
        {
            ADSearchCriteria criteria = new ADSearchCriteria();
            criteria._searchText = searchString;
            criteria._searchType = filterTypes;

            return criteria;
        }
    }
}
