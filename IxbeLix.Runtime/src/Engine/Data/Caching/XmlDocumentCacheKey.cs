/*
 * Identifies an XML document container by document id, data version id and path; keys are equal
 * only when all three match. The same document loaded from two paths, or under two versions, gets
 * two entries, while all inline documents share the factory's fixed path text. The hash folds the
 * path's hash with the document id and then with the version id.
 */
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class XmlDocumentCacheKey : DataContainerCacheKey
    {
        private readonly int _xmlDocumentId;
        private readonly int _versionId;
        private readonly string _xmlDocumentPath;

        public XmlDocumentCacheKey(IXmlDocumentInfo xmlDocumentInfo, IDataVersionInfo versionInfo, string xmlDocumentPath)
        {
            _xmlDocumentId = xmlDocumentInfo.InfoId;
            _versionId = versionInfo.InfoId;
            _xmlDocumentPath = xmlDocumentPath;
        }

        public override int GetHashCode()
        {
            return HashCodeUtility.CombinePersistableHashCode(
                HashCodeUtility.CombinePersistableHashCode(HashCodeUtility.GetPersistableHashCode(_xmlDocumentPath), _xmlDocumentId), 
                _versionId);
        }

        public override bool Equals(DataContainerCacheKey key)
        {
            var other = key as XmlDocumentCacheKey;
            if (other == null)
                return false;
            return other._xmlDocumentId == _xmlDocumentId && other._versionId == _versionId && other._xmlDocumentPath == _xmlDocumentPath;
        }

        public override bool Equals(object obj)
        {
            // Null and other key classes give false.
            var other = obj as XmlDocumentCacheKey;
            return other != null && Equals(other);
        }
    }
}
