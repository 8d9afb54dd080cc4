/*
 * Factory methods pick the key class for each data source. Tables get TableCacheKey, XML documents
 * get XmlDocumentCacheKey, and both SQL and XPath queries get QueryCacheKey. Each subclass
 * compares only against its own type.
 */
namespace IxbeLix.Runtime.Engine.Data.Caching
{
	internal abstract class DataContainerCacheKey : System.IEquatable<DataContainerCacheKey>
	{
		public static DataContainerCacheKey Create(IxbeLix.Repository.Infos.ITableInfo tableInfo, IxbeLix.Repository.Infos.IDataVersionInfo versionInfo, string connectionString)
		{
			return new TableCacheKey(tableInfo, versionInfo, connectionString);
		}

		public static DataContainerCacheKey Create(IxbeLix.Repository.Infos.IXmlDocumentInfo xmlDocument, IxbeLix.Repository.Infos.IDataVersionInfo versionInfo)
		{
			// An inline document has no path, so every inline key uses this fixed text and differs
			// only by document id and version id.
			return new XmlDocumentCacheKey(xmlDocument, versionInfo, "InlineXmlDocument");
		}

		public static DataContainerCacheKey Create(IxbeLix.Repository.Infos.IXmlDocumentInfo xmlDocument, IxbeLix.Repository.Infos.IDataVersionInfo versionInfo, string xmlDocumentPath)
		{
			return new XmlDocumentCacheKey(xmlDocument, versionInfo, xmlDocumentPath);
		}

		public static DataContainerCacheKey Create(IxbeLix.Repository.Infos.ISqlQueryInfo queryInfo, string connectionString, string queryText)
		{
			return new QueryCacheKey(queryInfo, connectionString, queryText);
		}

		public static DataContainerCacheKey Create(IxbeLix.Repository.Infos.IXPathQueryInfo queryInfo, string connectionString, string queryText)
		{
			return new QueryCacheKey(queryInfo, connectionString, queryText);
		}

		/// <summary>
		/// Subclasses pair this with GetHashCode overrides, so keys work in dictionaries such as
		/// those in RuleApplicationDataContainerCache.
		/// </summary>
		public abstract bool Equals(DataContainerCacheKey other);
	}
}
