/*
 * Bundles six concurrent dictionaries of data containers for one rule application, one per
 * container kind. Inline and linked tables, inline and linked XML documents, and SQL queries are
 * keyed by DataContainerCacheKey, while inline value lists use an int key. The dictionaries are
 * exposed directly, so callers read and fill them through the ConcurrentDictionary API, and each
 * map is safe for concurrent use on its own.
 */
using System.Collections.Concurrent;

namespace IxbeLix.Runtime.Engine.Data.Caching
{
    internal sealed class RuleApplicationDataContainerCache
    {
        /// <summary>
        /// Lookups rely on the key classes' Equals and GetHashCode, so keys built from the same
        /// info ids and strings find the same container.
        /// </summary>
        private readonly ConcurrentDictionary<DataContainerCacheKey, InlineTableDataContainer> _inlineTableContainers;
        private readonly ConcurrentDictionary<DataContainerCacheKey, LinkedTableDataContainer> _linkedTableContainers;
        private readonly ConcurrentDictionary<DataContainerCacheKey, InlineXmlDocumentContainer> _inlineXmlDocumentContainers;
        private readonly ConcurrentDictionary<DataContainerCacheKey, LinkedXmlDocumentContainer> _linkedXmlDocumentContainers;
        /// <summary>
        /// Typed by the IQueryDataContainer interface, so an XPath query container can be stored
        /// here beside SQL ones.
        /// </summary>
        private readonly ConcurrentDictionary<DataContainerCacheKey, IQueryDataContainer> _sqlQueryDataContainers;
        private readonly ConcurrentDictionary<int, ValueListDataContainer> _inlineValueListDataContainers;

        public RuleApplicationDataContainerCache()
        {
            _inlineTableContainers = new ConcurrentDictionary<DataContainerCacheKey, InlineTableDataContainer>();
            _linkedTableContainers = new ConcurrentDictionary<DataContainerCacheKey, LinkedTableDataContainer>();
            _inlineXmlDocumentContainers = new ConcurrentDictionary<DataContainerCacheKey, InlineXmlDocumentContainer>();
            _linkedXmlDocumentContainers = new ConcurrentDictionary<DataContainerCacheKey, LinkedXmlDocumentContainer>();
            _sqlQueryDataContainers = new ConcurrentDictionary<DataContainerCacheKey, IQueryDataContainer>();
            _inlineValueListDataContainers = new ConcurrentDictionary<int, ValueListDataContainer>();
        }

        public ConcurrentDictionary<DataContainerCacheKey, InlineTableDataContainer> InlineTableCache
        {
            get { return _inlineTableContainers; }
        }

        public ConcurrentDictionary<DataContainerCacheKey, LinkedTableDataContainer> LinkedTables
        {
            get { return _linkedTableContainers; }
        }

        public ConcurrentDictionary<DataContainerCacheKey, InlineXmlDocumentContainer> InlineXmlDocuments
        {
            get { return _inlineXmlDocumentContainers; }
        }

        public ConcurrentDictionary<DataContainerCacheKey, LinkedXmlDocumentContainer> LinkedXmlDocuments
        {
            get { return _linkedXmlDocumentContainers; }
        }

        public ConcurrentDictionary<DataContainerCacheKey, IQueryDataContainer> SqlQueries
        {
            get { return _sqlQueryDataContainers; }
        }

        public ConcurrentDictionary<int, ValueListDataContainer> InlineValueLists
        {
            get { return _inlineValueListDataContainers; }
        }

        /// <summary>
        /// Each dictionary is cleared in turn with no shared lock. A concurrent reader can
        /// therefore see some maps empty and others still filled.
        /// </summary>
        public void Clear()
        {
            _inlineTableContainers.Clear();
            _linkedTableContainers.Clear();
            _inlineXmlDocumentContainers.Clear();
            _linkedXmlDocumentContainers.Clear();
            _sqlQueryDataContainers.Clear();
            _inlineValueListDataContainers.Clear();
        }
    }
}
