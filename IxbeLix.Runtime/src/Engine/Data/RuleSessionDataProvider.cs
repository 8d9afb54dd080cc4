using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.Schema;
using System.Xml.XPath;
using IxbeLix.Repository.Infos;
using IxbeLix.Runtime.Engine.Compiler;
using IxbeLix.Runtime.Engine.Data.Caching;
using IxbeLix.Runtime.Engine.Data.Rest;
using IxbeLix.Runtime.Engine.State.Serialization.Xml;
using IxbeLix.Repository;

namespace IxbeLix.Runtime.Engine.Data
{
  internal sealed class RuleSessionDataProvider
  {
    /// <summary>
    /// Lazy, so the compiled application's container cache is only touched the first time a cached
    /// container is needed; connection lookups and overridden inline value lists never force it.
    /// </summary>
    private readonly Lazy<RuleApplicationDataContainerCache> _ruleAppDataContainerCache;
    /// <summary>
    /// Holds both explicit overrides and defaults created by GetDatabaseConnection, so after the
    /// first Get an entry exists for that InfoId whether or not anything was overridden; the other
    /// InfoId dictionaries below fill the same way.
    /// </summary>
    private readonly Dictionary<int, IDatabaseConnection> _connectionOverrides;
    private readonly Dictionary<int, IMailServerConnection> _mailServerOverrides;
    private readonly Dictionary<int, ISoapProxy> _webServiceProxyOverrides;
    private readonly Dictionary<int, IXmlDocumentSourcePath> _xmlDocumentPathOverrides;
    private readonly Dictionary<int, DataTable> _inlineTableOverrides;
    /// <summary>
    /// Keyed by the full cache key rather than InfoId; this dictionary, not the application cache,
    /// owns every inline XML document container, default or overridden.
    /// </summary>
    private readonly Dictionary<DataContainerCacheKey, InlineXmlDocumentContainer> _inlineXmlDocumentOverrides;
    /// <summary>
    /// Maps a query InfoId to the text actually run; GetSqlQuery seeds it with the repository text,
    /// and the text becomes part of the container cache key.
    /// </summary>
    private readonly Dictionary<int, string> _sqlQueryOverrides;
    private readonly Dictionary<int, string> _xpathQueryOverrides;
    /// <summary>
    /// Only explicit overrides live here; default inline value lists go to the application cache's
    /// InlineValueLists instead.
    /// </summary>
    private readonly Dictionary<int, ValueListDataContainer> _inlineValueListOverrides;
    private readonly ValueListItemArrayCache _valueListItemArrayCache;
    /// <summary>
    /// Keyed by schema endpoint name, not InfoId; the unbound schema is kept apart in
    /// _unboundXmlSchemaOverride.
    /// </summary>
    private readonly Dictionary<string, XmlSchemaValidationSettings> _xmlSchemaOverrides;
    private readonly Dictionary<int, RestServiceSettings> _restServiceOverrides;
    private readonly Dictionary<int, RestOperationSettings> _restOperationOverrides;
    /// <summary>
    /// Supplies the object ids used in cache keys and is passed into the table and query containers
    /// it builds.
    /// </summary>
    private readonly IDataQueryCache _dataQueryCache;
    private XmlSchemaValidationSettings _unboundXmlSchemaOverride;

    public RuleSessionDataProvider(Lazy<RuleApplicationDataContainerCache> ruleAppDataContainerCache, IDataQueryCache dataQueryCache)
    {
      _ruleAppDataContainerCache = ruleAppDataContainerCache;
      _connectionOverrides = new Dictionary<int, IDatabaseConnection>();
      _mailServerOverrides = new Dictionary<int, IMailServerConnection>();
      _webServiceProxyOverrides = new Dictionary<int, ISoapProxy>();
      _xmlDocumentPathOverrides = new Dictionary<int, IXmlDocumentSourcePath>();
      _inlineTableOverrides = new Dictionary<int, DataTable>();
      _inlineXmlDocumentOverrides = new Dictionary<DataContainerCacheKey, InlineXmlDocumentContainer>();
      _sqlQueryOverrides = new Dictionary<int, string>();
      _xpathQueryOverrides = new Dictionary<int, string>();
      _inlineValueListOverrides = new Dictionary<int, ValueListDataContainer>();
      _valueListItemArrayCache = new ValueListItemArrayCache();
      _xmlSchemaOverrides = new Dictionary<string, XmlSchemaValidationSettings>();
      _restServiceOverrides = new Dictionary<int, RestServiceSettings>();
      _restOperationOverrides = new Dictionary<int, RestOperationSettings>();
      _dataQueryCache = dataQueryCache;
    }

    /// <summary>
    /// Wraps the cache entry in a second Lazy so CompiledApp is not read until the first access to
    /// the container cache.
    /// </summary>
    public RuleSessionDataProvider(Lazy<RuleApplicationCacheEntry> cachedRuleApp, IDataQueryCache dataQueryCache)
      : this(new Lazy<RuleApplicationDataContainerCache>(() =>
      {
        return cachedRuleApp.Value.CompiledApp.DataContainerCache;
      }), dataQueryCache)
    {
    }

    /// <summary>
    /// Leaves every field null; the static constructor of Expressions uses it only as a receiver
    /// for method-group delegates, never as a working provider.
    /// </summary>
    private RuleSessionDataProvider() { }
 

    /// <summary>
    /// Returns the stored connection for this InfoId, creating and storing a default from the info
    /// on first use, so later calls, GetTable and GetSqlQuery all see the same instance.
    /// </summary>
    public IDatabaseConnection GetDatabaseConnection(IDatabaseConnectionInfo connectionInfo)
    {
      IDatabaseConnection connection;
      if (!_connectionOverrides.TryGetValue(connectionInfo.InfoId, out connection))
      {
        _connectionOverrides[connectionInfo.InfoId] = connection = new DatabaseConnection(connectionInfo);
      }
      return connection;
    }

    /// <summary>
    /// A stored connection is handed ClosePriorConnection before being replaced by one built from
    /// the connection string; the IDbConnection and IDbTransaction overloads below keep the same
    /// order.
    /// </summary>
    public void OverrideDatabaseConnection(IDatabaseConnectionInfo connectionInfo, string connectionString)
    {
      IDatabaseConnection priorConnection;
      if (_connectionOverrides.TryGetValue(connectionInfo.InfoId, out priorConnection))
      {
        priorConnection.ClosePriorConnection();
      }
      _connectionOverrides[connectionInfo.InfoId] = new DatabaseConnection(connectionInfo, connectionString);
    }

    public void OverrideDatabaseConnection(IDatabaseConnectionInfo connectionInfo, IDbConnection connection)
    {
      IDatabaseConnection priorConnection;
      if (_connectionOverrides.TryGetValue(connectionInfo.InfoId, out priorConnection))
      {
        priorConnection.ClosePriorConnection();
      }
      _connectionOverrides[connectionInfo.InfoId] = new DatabaseConnection(connectionInfo, connection);
    }

    public void OverrideDatabaseConnection(IDatabaseConnectionInfo connectionInfo, IDbTransaction transaction)
    {
      IDatabaseConnection priorConnection;
      if (_connectionOverrides.TryGetValue(connectionInfo.InfoId, out priorConnection))
      {
        priorConnection.ClosePriorConnection();
      }
      _connectionOverrides[connectionInfo.InfoId] = new DatabaseConnection(connectionInfo, transaction);
    }

    /// <summary>
    /// Removes the entry without calling ClosePriorConnection, unlike the Override overloads; the
    /// next GetDatabaseConnection builds a fresh default from the info.
    /// </summary>
    public void ClearDatabaseConnectionOverride(IDatabaseConnectionInfo connectionInfo)
    {
      _connectionOverrides.Remove(connectionInfo.InfoId);
    }

    /// <summary>
    /// Same get-or-create pattern as GetDatabaseConnection: later calls with this InfoId get the
    /// same instance until ClearRestServiceOverride removes it.
    /// </summary>
    public RestServiceSettings GetRestServiceSettings(IRestServiceInfo restServiceInfo)
    {
      RestServiceSettings settings;
      if (!_restServiceOverrides.TryGetValue(restServiceInfo.InfoId, out settings))
      {
        _restServiceOverrides[restServiceInfo.InfoId] = settings = new RestServiceSettings(restServiceInfo);
      }
      return settings;
    }

    public void ClearRestServiceOverride(IRestServiceInfo restServiceInfo)
    {
      _restServiceOverrides.Remove(restServiceInfo.InfoId);
    }

    /// <summary>
    /// Get-or-create per operation InfoId; the stored instance is returned on every later call.
    /// </summary>
    public RestOperationSettings GetRestOperationSettings(IRestOperationInfo operationInfo)
    {
      RestOperationSettings settings;
      if (!_restOperationOverrides.TryGetValue(operationInfo.InfoId, out settings))
      {
        _restOperationOverrides[operationInfo.InfoId] = settings = new RestOperationSettings(operationInfo);
      }
      return settings;
    }

    /// <summary>
    /// Mail server connections, and SOAP proxies below, are built from their info on first request
    /// and reused afterwards under that InfoId.
    /// </summary>
    public IMailServerConnection GetMailServerConnection(IMailServerInfo mailServerInfo)
    {
      IMailServerConnection connection;
      if (!_mailServerOverrides.TryGetValue(mailServerInfo.InfoId, out connection))
      {
        _mailServerOverrides[mailServerInfo.InfoId] = connection = new MailServerConnection(mailServerInfo);
      }
      return connection;
    }

    public ISoapProxy GetSoapProxy(IWebServiceInfo webServiceInfo)
    {
      ISoapProxy proxy;
      if (!_webServiceProxyOverrides.TryGetValue(webServiceInfo.InfoId, out proxy))
      {
        _webServiceProxyOverrides[webServiceInfo.InfoId] = proxy = new SoapProxy(webServiceInfo);
      }
      return proxy;
    }

    /// <summary>
    /// The default path is the info's own SourcePath; GetXmlDocument puts the result's URI into its
    /// cache key, so overriding the path makes linked documents load into a separate container.
    /// </summary>
    public IXmlDocumentSourcePath GetXmlDocumentPath(IXmlDocumentPathInfo xmlDocumentPathInfo)
    {
      IXmlDocumentSourcePath sourcePath;
      if (!_xmlDocumentPathOverrides.TryGetValue(xmlDocumentPathInfo.InfoId, out sourcePath))
      {
        _xmlDocumentPathOverrides[xmlDocumentPathInfo.InfoId] = sourcePath = new XmlDocumentSourcePath(xmlDocumentPathInfo, xmlDocumentPathInfo.SourcePath);
      }
      return sourcePath;
    }

    /// <summary>
    /// Replaces whatever is stored, including a default already created by GetXmlDocumentPath;
    /// containers cached under the old URI stay in the application cache.
    /// </summary>
    public void OverrideXmlDocumentPath(IXmlDocumentPathInfo xmlDocumentPathInfo, string path)
    {
      _xmlDocumentPathOverrides[xmlDocumentPathInfo.InfoId] = new XmlDocumentSourcePath(xmlDocumentPathInfo, path);
    }

    public void ClearXmlDocumentPathOverride(IXmlDocumentPathInfo xmlDocumentPathInfo)
    {
      _xmlDocumentPathOverrides.Remove(xmlDocumentPathInfo.InfoId);
    }

    /// <summary>
    /// The version is chosen by the two as-of dates and then handled by kind; a version that is
    /// neither inline nor database-linked ends in the ArgumentException.
    /// </summary>
    public ITableDataContainer GetTable(ITableInfo tableInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate)
    {
      var versionInfo = tableInfo.GetMatchingVersion(effectiveAsOfDate, createdAsOfDate);
      var inlineTableVersionInfo = versionInfo as IInlineTableVersionInfo;
      if (inlineTableVersionInfo != null)
      {
        DataTable dataTable;
        // An override set by OverrideInlineTable wins; otherwise the version's own DataTable is
        // stored so the same table object is used for the rest of this provider's life.
        if (!_inlineTableOverrides.TryGetValue(inlineTableVersionInfo.InfoId, out dataTable))
        {
          dataTable = inlineTableVersionInfo.DataTable;
          _inlineTableOverrides[inlineTableVersionInfo.InfoId] = dataTable;
        }
        // The DataTable's object id is part of the key, so an overriding table gets its own
        // InlineTableDataContainer while lookups using the version's own table reuse one.
        var key = DataContainerCacheKey.Create(tableInfo, inlineTableVersionInfo, _dataQueryCache.GetObjectId(dataTable));
        return _ruleAppDataContainerCache.Value.InlineTableCache.GetOrAdd(key, _ =>
          new InlineTableDataContainer(_dataQueryCache, inlineTableVersionInfo, dataTable));
      }

      var linkedTableVersionInfo = versionInfo as IDatabaseTableVersionInfo;
      if (linkedTableVersionInfo != null)
      {
        // Resolving through GetDatabaseConnection applies any connection override, and the
        // connection string in the key keeps containers for different databases apart.
        var connection = GetDatabaseConnection(linkedTableVersionInfo.Connection);
        var cacheKey = DataContainerCacheKey.Create(tableInfo, linkedTableVersionInfo, connection.ConnectionString);
        return _ruleAppDataContainerCache.Value.LinkedTables.GetOrAdd(cacheKey, _ =>
          new LinkedTableDataContainer(_dataQueryCache, tableInfo, linkedTableVersionInfo, connection));
      }

      throw new ArgumentException("Table version not found");
    }

    /// <summary>
    /// Keyed by the named version's InfoId, which is what GetTable looks up, so the override only
    /// applies when the as-of dates select that same version.
    /// </summary>
    public void OverrideInlineTable(ITableInfo tableInfo, string versionName, DataTable table)
    {
      var versionInfo = tableInfo.GetMatchingVersion(versionName);
      _inlineTableOverrides[versionInfo.InfoId] = table;
    }

    /// <summary>
    /// With versionName left null, GetMatchingVersion decides which version's override is removed.
    /// </summary>
    public void ClearInlineTableOverride(ITableInfo tableInfo, string versionName = null)
    {
      var versionInfo = tableInfo.GetMatchingVersion(versionName);
      _inlineTableOverrides.Remove(versionInfo.InfoId);
    }

    /// <summary>
    /// Inline documents are kept in _inlineXmlDocumentOverrides on this instance; linked documents
    /// go to the application cache, keyed by the resolved path URI.
    /// </summary>
    public IXmlDocumentContainer GetXmlDocument(IXmlDocumentInfo xmlDocumentInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate)
    {
      var versionInfo = xmlDocumentInfo.GetMatchingVersion(effectiveAsOfDate, createdAsOfDate);
      var inlineXmlDocumentVersionInfo = versionInfo as IInlineXmlDocumentVersionInfo;
      if (inlineXmlDocumentVersionInfo != null)
      {
        var cacheKey = DataContainerCacheKey.Create(xmlDocumentInfo, inlineXmlDocumentVersionInfo);
        InlineXmlDocumentContainer container;
        if (!_inlineXmlDocumentOverrides.TryGetValue(cacheKey, out container))
        {
          _inlineXmlDocumentOverrides[cacheKey] = container = new InlineXmlDocumentContainer(inlineXmlDocumentVersionInfo);
        }
        return container;
      }

      var linkedXmlDocumentVersionInfo = versionInfo as ILinkedXmlDocumentVersionInfo;
      if (linkedXmlDocumentVersionInfo != null)
      {
        var sourcePath = GetXmlDocumentPath(linkedXmlDocumentVersionInfo.SourceXmlDocumentPathInfo);
        var cacheKey = DataContainerCacheKey.Create(xmlDocumentInfo, linkedXmlDocumentVersionInfo, sourcePath.XmlDocumentPathUri);
        return _ruleAppDataContainerCache.Value.LinkedXmlDocuments.GetOrAdd(cacheKey, _ =>
          new LinkedXmlDocumentContainer(linkedXmlDocumentVersionInfo, sourcePath));
      }

      throw new ArgumentException("XML document version not found");
    }

    /// <summary>
    /// The named version must be inline: the cast throws InvalidCastException for any other version
    /// type.
    /// </summary>
    public void OverrideInlineXmlDocument(IXmlDocumentInfo xmlDocumentInfo, string versionName, XPathDocument xml)
    {
      var versionInfo = xmlDocumentInfo.GetMatchingVersion(versionName);
      var cacheKey = DataContainerCacheKey.Create(xmlDocumentInfo, versionInfo);
      _inlineXmlDocumentOverrides[cacheKey] = new InlineXmlDocumentContainer((IInlineXmlDocumentVersionInfo)versionInfo, xml);
    }

    public void ClearInlineXmlDocumentOverride(IXmlDocumentInfo xmlDocumentInfo, string versionName)
    {
      var versionInfo = xmlDocumentInfo.GetMatchingVersion(versionName);
      var cacheKey = DataContainerCacheKey.Create(xmlDocumentInfo, versionInfo);
      _inlineXmlDocumentOverrides.Remove(cacheKey);
    }

    /// <summary>
    /// The query text is resolved first: an override if set, otherwise the repository text, which
    /// is then stored so later calls reuse it.
    /// </summary>
    public IQueryDataContainer GetSqlQuery(ISqlQueryInfo queryInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate)
    {
      string queryText;
      if (!_sqlQueryOverrides.TryGetValue(queryInfo.InfoId, out queryText))
      {
        _sqlQueryOverrides[queryInfo.InfoId] = queryText = queryInfo.QueryText;
      }
      var tableQueryInfo = queryInfo as ITableSqlQueryInfo;
      if (tableQueryInfo != null)
      {
        var tableContainer = GetTable(tableQueryInfo.SourceTableInfo, effectiveAsOfDate, createdAsOfDate);
        // Inline tables are identified by their DataTable's object id and linked tables by
        // connection string, so the same query over an overridden table or connection gets a
        // separate container.
        var configId =
          tableContainer is InlineTableDataContainer ? _dataQueryCache.GetObjectId(((InlineTableDataContainer)tableContainer).Table)
          : tableContainer.ConnectionString;
        var cacheKey = DataContainerCacheKey.Create(tableQueryInfo, configId, queryText);
        return _ruleAppDataContainerCache.Value.SqlQueries.GetOrAdd(cacheKey, _ =>
          new TableQueryDataContainer(_dataQueryCache, tableQueryInfo, tableContainer, queryText));
      }

      var databaseQueryInfo = queryInfo as IDatabaseSqlQueryInfo;
      if (databaseQueryInfo != null)
      {
        var connection = GetDatabaseConnection(databaseQueryInfo.Connection);
        // Text is part of the key, so after OverrideSqlQuery the next call builds a new
        // DatabaseQueryDataContainer rather than reusing one that holds the old text.
        var cacheKey = DataContainerCacheKey.Create(databaseQueryInfo, connection.ConnectionString, queryText);
        return _ruleAppDataContainerCache.Value.SqlQueries.GetOrAdd(cacheKey, _ =>
          new DatabaseQueryDataContainer(_dataQueryCache, databaseQueryInfo, connection, queryText));
      }
      throw new InvalidOperationException("SqlQuery '" + queryInfo.Name + "' not found");
    }

    public void OverrideSqlQuery(ISqlQueryInfo queryInfo, string queryText)
    {
      _sqlQueryOverrides[queryInfo.InfoId] = queryText;
    }

    /// <summary>
    /// Stores the repository text instead of removing the entry; GetSqlQuery then finds it present
    /// and uses it as it would a default.
    /// </summary>
    public void ClearSqlQueryOverride(ISqlQueryInfo queryInfo)
    {
      _sqlQueryOverrides[queryInfo.InfoId] = queryInfo.QueryText;
    }
    
    /// <summary>
    /// The document is resolved before the query text, so XML path and inline document overrides
    /// decide which container the query runs against.
    /// </summary>
    public IQueryDataContainer GetXPathQuery(IXPathQueryInfo queryInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate)
    {
      var documentContainer = GetXmlDocument(queryInfo.XmlDocumentInfo, effectiveAsOfDate, createdAsOfDate);

      string queryText;
      if (!_xpathQueryOverrides.TryGetValue(queryInfo.InfoId, out queryText))
      {
        _xpathQueryOverrides[queryInfo.InfoId] = queryText = queryInfo.QueryText;
      }

      DataContainerCacheKey cacheKey;
      if (documentContainer is InlineXmlDocumentContainer)
      {
        // Inline documents are told apart by their XPathDocument's object id and linked ones by
        // source URI; together with the query text this decides whether an existing
        // XPathQueryContainer is reused.
        cacheKey = DataContainerCacheKey.Create(queryInfo, _dataQueryCache.GetObjectId(documentContainer.XPathDocument), queryText);
      }
      else if (documentContainer is LinkedXmlDocumentContainer)
      {
        cacheKey = DataContainerCacheKey.Create(queryInfo, ((LinkedXmlDocumentContainer)documentContainer).SourcePath.XmlDocumentPathUri, queryText);
      }
      else
      {
        throw new InvalidOperationException("XPathQuery '" + queryInfo.Name + "' not found");
      }
      
      // XPath query containers are stored in the same SqlQueries cache as SQL query containers.
      return _ruleAppDataContainerCache.Value.SqlQueries.GetOrAdd(cacheKey, _ =>
      {
        return new XPathQueryContainer(queryInfo, documentContainer, queryText);
      });
    }

    /// <summary>
    /// Takes effect on the next GetXPathQuery, since the text is part of that cache key.
    /// </summary>
    public void OverideXPathQuery(IXPathQueryInfo queryInfo, string queryText)
    {
      _xpathQueryOverrides[queryInfo.InfoId] = queryText;
    }

    public void ClearXPathQueryOverride(IXPathQueryInfo queryInfo)
    {
      _xpathQueryOverrides.Remove(queryInfo.InfoId);
    }

    /// <summary>
    /// Checks the inline, table and query flags in that order and casts to the matching info type;
    /// when none is set it returns null rather than throwing.
    /// </summary>
    public ValueListDataContainer GetValueList(RuleEngine engine, long frameId, IValueListInfo valueListInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate, PassThruQueryParameter[] passThroughArgs)
    {
      if (valueListInfo.IsInlineValueList)
        return GetInlineValueList((IInlineValueListInfo)valueListInfo);

      if (valueListInfo.IsTableValueList)
        return GetTableBasedValueList(engine, frameId, (ITableValueListInfo)valueListInfo, effectiveAsOfDate, createdAsOfDate);

      if (valueListInfo.IsQueryValueList)
        return GetQueryBasedValueList(engine, frameId, (ISqlQueryValueListInfo)valueListInfo, effectiveAsOfDate, createdAsOfDate, passThroughArgs);
      
      return null;
    }

    /// <summary>
    /// A session override is returned directly and never enters the application cache; without one,
    /// InlineValueLists builds the container once per InfoId from the interned item array.
    /// </summary>
    private ValueListDataContainer GetInlineValueList(IInlineValueListInfo valueListInfo)
    {
      ValueListDataContainer container;
      if (!_inlineValueListOverrides.TryGetValue(valueListInfo.InfoId, out container))
      {
        return _ruleAppDataContainerCache.Value.InlineValueLists.GetOrAdd(valueListInfo.InfoId,
          _ => new ValueListDataContainer(valueListInfo, _valueListItemArrayCache.GetOrCreateValueListItemsArray(valueListInfo)));
      }
      return container;
    }

    /// <summary>
    /// Delegates to the table container, passing this provider along with the value and display
    /// column names.
    /// </summary>
    private ValueListDataContainer GetTableBasedValueList(RuleEngine engine, long frameId, ITableValueListInfo valueListInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate)
    {
      var tableContainer = GetTable(valueListInfo.SourceTable, effectiveAsOfDate, createdAsOfDate);
      return tableContainer.ToList(engine, valueListInfo, frameId, this, valueListInfo.ValueColumnName, valueListInfo.DisplayNameColumnName);
    }

    private ValueListDataContainer GetQueryBasedValueList(RuleEngine engine, long frameId, ISqlQueryValueListInfo valueListInfo, DateTime? effectiveAsOfDate, DateTime? createdAsOfDate, PassThruQueryParameter[] passThroughArgs)
    {
      // Runs through GetSqlQuery, so any query text or connection override applies before
      // parameters are bound.
      var sqlQueryContainer = GetSqlQuery(valueListInfo.SourceQuery, effectiveAsOfDate, createdAsOfDate);

      // Parameters are collected in declaration order; index counts only pass-through parameters,
      // so the Nth one takes passThroughArgs[N-1]. Example: [fixed, passThru, passThru] with one
      // argument binds the fixed value and passThroughArgs[0], then throws at the second
      // pass-through because index 1 exceeds Length - 1 = 0.
      var parameters = new List<object>();
      var index = 0;
      foreach (var queryValueListParameter in valueListInfo.Parameters)
      {
        if (queryValueListParameter.IsPassThru)
        {
          // A null array counts as zero arguments; arguments beyond the number of pass-through
          // parameters are ignored.
          if (passThroughArgs == null || index > passThroughArgs.Length - 1)
          {
            throw EngineExceptionFactory.IncorrectNumberOfValueListPassThruArguments(valueListInfo.Name);
          }
          var passThruArg = passThroughArgs[index++];
          parameters.Add(passThruArg.Value);
        }
        else
        {
          // The cast assumes the concrete SqlQueryValueListParameterInfo type and throws
          // InvalidCastException for any other implementation.
          parameters.Add(StripDelimitersIfNeeded((SqlQueryValueListParameterInfo)queryValueListParameter));
        }
      }

      return sqlQueryContainer.ToList(engine, valueListInfo, frameId, this, valueListInfo.ValueColumnName, valueListInfo.DisplayNameColumnName, parameters.ToArray());
    }

    /// <summary>
    /// Only string, date and date-time values are trimmed, and only when at least two characters
    /// long with first and last each one of double quote, single quote or #; each end is checked on
    /// its own, so 'x# becomes x. Example: 'abc' gives abc, '' gives an empty string, and a lone '
    /// is returned unchanged.
    /// </summary>
    private static string StripDelimitersIfNeeded(SqlQueryValueListParameterInfo parameter)
    {
      var paramInfo = parameter.QueryParameter.ParameterType;
      if (paramInfo.IsString || paramInfo.IsDate || paramInfo.IsDateTime)
      {
        var paramVal = parameter.ParameterValue;

        if (paramVal != null && paramVal.Length >= 2)
        {
          var firstChar = paramVal[0];
          if (firstChar == '"' || firstChar == '\'' || firstChar == '#')
          {
            var lastChar = paramVal[paramVal.Length - 1];
            if (lastChar == '"' || lastChar == '\'' || lastChar == '#')
            {
              return paramVal.Substring(1, paramVal.Length - 2);
            }
          }
        }
      }

      return parameter.ParameterValue;
    }

    /// <summary>
    /// The values are interned through _valueListItemArrayCache, so identical lists share one item
    /// array; items built here carry no display names.
    /// </summary>
    public void OverrideInlineValueList(IInlineValueListInfo valueListInfo, IEnumerable<string> values)
    {
      var items = _valueListItemArrayCache.GetOrCreateValueListItemsArray(values);
      _inlineValueListOverrides[valueListInfo.InfoId] = new ValueListDataContainer(valueListInfo, items);
    }

    /// <summary>
    /// Each tuple is (value, display name), matching how the cache maps Item1 and Item2 onto each
    /// item.
    /// </summary>
    public void OverrideInlineValueList(IInlineValueListInfo valueListInfo, IEnumerable<Tuple<string, string>> values)
    {
      var items = _valueListItemArrayCache.GetOrCreateValueListItemsArray(values);
      _inlineValueListOverrides[valueListInfo.InfoId] = new ValueListDataContainer(valueListInfo, items);
    }

    /// <summary>
    /// After removal GetInlineValueList falls back to the application cache's default for this
    /// InfoId.
    /// </summary>
    public void ClearInlineValueListOverride(IInlineValueListInfo valueListInfo)
    {
      _inlineValueListOverrides.Remove(valueListInfo.InfoId);
    }

    /// <summary>
    /// Builds a new container on every call; only its item array is interned.
    /// Expressions.GetAdHocValueList binds to this string overload.
    /// </summary>
    public ValueListDataContainer GetAdhocValueList(IInfo info, IEnumerable<string> values)
    {
      var items = _valueListItemArrayCache.GetOrCreateValueListItemsArray(values);
      return new ValueListDataContainer(info, items);
    }

    public ValueListDataContainer GetAdhocValueList(IInfo info, IEnumerable<Tuple<string, string>> values)
    {
      var items = _valueListItemArrayCache.GetOrCreateValueListItemsArray(values);
      return new ValueListDataContainer(info, items);
    }

    /// <summary>
    /// Interns item arrays by content, so equal lists in the same order map to one array; null or
    /// empty input yields the shared static empty array, which is never added to the dictionary.
    /// </summary>
    internal sealed class ValueListItemArrayCache
    {
      private readonly ConcurrentDictionary<IValueListKey, ValueListItemInternal[]> _cachedLists;
      private static readonly ValueListItemInternal[] EmptyList = new ValueListItemInternal[0];

      public ValueListItemArrayCache()
      {
        _cachedLists = new ConcurrentDictionary<IValueListKey, ValueListItemInternal[]>();
      }

      public void Clear()
      {
        _cachedLists.Clear();
      }

      public ValueListItemInternal[] GetOrCreateValueListItemsArray(IEnumerable<Tuple<string, string>> valuesEnum)
      {
        if (valuesEnum == null)
          return EmptyList;
        // Materialized once, so the enumerable is read a single time and the same array both keys
        // the dictionary and feeds the items.
        var values = valuesEnum.ToArray();
        if (values.Length == 0)
          return EmptyList;
        var key = new ValueListKey_ValueAndDisplay(values);
        // Under contention ConcurrentDictionary.GetOrAdd can run the factory more than once, but
        // all callers get the single stored array.
        return _cachedLists.GetOrAdd(key, _ => values.Select(val => new ValueListItemInternal(val.Item1, val.Item2)).ToArray());
      }

      public ValueListItemInternal[] GetOrCreateValueListItemsArray(IEnumerable<string> valuesEnum)
      {
        if (valuesEnum == null)
          return EmptyList;
        var values = valuesEnum.ToArray();
        if (values.Length == 0)
          return EmptyList;
        var key = new ValueListKey_ValueOnly(values);
        return _cachedLists.GetOrAdd(key, _ => values.Select(val => new ValueListItemInternal(val)).ToArray());
      }

      /// <summary>
      /// UsesDisplayName decides the key type, so the same values with and without display names
      /// never share an array.
      /// </summary>
      public ValueListItemInternal[] GetOrCreateValueListItemsArray(IInlineValueListInfo valueListInfo)
      {
        if (!valueListInfo.UsesDisplayName)
          return GetOrCreateValueListItemsArray(valueListInfo.Values.Select(v => v.Value));
        return GetOrCreateValueListItemsArray(valueListInfo.Values.Select(v => Tuple.Create(v.Value, v.DisplayName)));
      }

      /// <summary>
      /// Both key types implement IEquatable of this interface, which the dictionary's default
      /// comparer uses along with the overridden GetHashCode; Count lets Equals reject lists of
      /// different length before comparing contents.
      /// </summary>
      internal interface IValueListKey : IEquatable<IValueListKey>
      {
        Int32 Count { get; }
      }

      internal sealed class ValueListKey_ValueOnly : IValueListKey
      {
        private readonly String[] _values;
        /// <summary>
        /// Computed once in the constructor from the array the key keeps, so that array must not
        /// change afterwards or lookups would miss.
        /// </summary>
        private readonly Int32 _hashCode;

        public ValueListKey_ValueOnly(String[] values)
        {
          _values = values;
          _hashCode = GetAggregrateHashCode(values);
        }

        public Int32 Count { get { return _values.Length; } }

        public override Int32 GetHashCode()
        {
          return _hashCode;
        }

        /// <summary>
        /// A null other yields a null Count, which never equals a length, so the result is false; a
        /// key of the other kind with the same count fails the type test.
        /// </summary>
        public Boolean Equals(IValueListKey other)
        {
          if (other?.Count != Count)
            return false;
          return other is ValueListKey_ValueOnly otherKeyVO &&
            _values.SequenceEqual(otherKeyVO._values);
        }
      }

      internal sealed class ValueListKey_ValueAndDisplay : IValueListKey
      {
        private readonly Tuple<String, String>[] _values;
        private readonly Int32 _hashCode;

        public ValueListKey_ValueAndDisplay(Tuple<String, String>[] values)
        {
          _values = values;
          _hashCode = GetAggregrateHashCode(values);
        }

        public Int32 Count { get { return _values.Length; } }

        public override Int32 GetHashCode()
        {
          return _hashCode;
        }

        public Boolean Equals(IValueListKey other)
        {
          if (other?.Count != Count)
            return false;
          // Tuple equality compares both strings, so the same values with a different display name
          // give a different key.
          return other is ValueListKey_ValueAndDisplay otherVAD &&
            _values.SequenceEqual(otherVAD._values);
        }
      }

      /// <summary>
      /// Folds hashes as hash * 33 XOR item hash, written as (hash &lt;&lt; 5) + hash, skipping
      /// null items. Example: item hashes 1 then 2 give 0 ^ 1 = 1, then 33 ^ 2 = 35. Tuple arrays
      /// reach this Object[] parameter through array covariance.
      /// </summary>
      private static Int32 GetAggregrateHashCode(Object[] items)
      {
        if (items == null || items.Length == 0)
          return 0;

        var hashCode = 0;
        for (var i = 0; i < items.Length; i++)
        {
          object item = items[i];
          if (item != null)
          {
#pragma warning disable HAA0601 // Value type to reference type conversion allocating
            hashCode = ((hashCode << 5) + hashCode) ^ item.GetHashCode();
#pragma warning restore HAA0601 // Value type to reference type conversion allocating
          }
        }
        return hashCode;
      }
    }

    /// <summary>
    /// An unbound schema uses one settings object for the whole provider, built from the first info
    /// passed; later unbound infos get that same object regardless of their own settings. Named
    /// endpoints are kept per EndPointName.
    /// </summary>
    public XmlSchemaValidationSettings GetXmlSchemaValidationSettings(ISchemaEndPointXmlInfo schemaEndPointXmlInfo)
    {
      if (schemaEndPointXmlInfo.IsUnboundSchema)
      {
        if (_unboundXmlSchemaOverride == null)
        {
          // The Lazy delays reading ValidatingXmlSchemaSet until validation first asks for the
          // schema set.
          _unboundXmlSchemaOverride = new XmlSchemaValidationSettings(schemaEndPointXmlInfo.ValidateOnReadXml, new Lazy<XmlSchemaSet>(() => schemaEndPointXmlInfo.ValidatingXmlSchemaSet));
        }
        return _unboundXmlSchemaOverride;
      }

      XmlSchemaValidationSettings settings;
      if (!_xmlSchemaOverrides.TryGetValue(schemaEndPointXmlInfo.EndPointName, out settings))
      {
        _xmlSchemaOverrides[schemaEndPointXmlInfo.EndPointName] = settings = new XmlSchemaValidationSettings(schemaEndPointXmlInfo.ValidateOnReadXml, new Lazy<XmlSchemaSet>(() => schemaEndPointXmlInfo.ValidatingXmlSchemaSet));
      }
      return settings;
    }

    /// <summary>
    /// Always turns validation on, whatever the endpoint's ValidateOnReadXml says, and only affects
    /// named endpoints, never the unbound settings.
    /// </summary>
    public void OverrideXmlSchemaValidationSettings(string name, Lazy<XmlSchemaSet> set)
    {
      _xmlSchemaOverrides[name] = new XmlSchemaValidationSettings(true, set);
    }

    public void ClearXmlSchemaOverride(string name)
    {
      _xmlSchemaOverrides.Remove(name);
    }

    /// <summary>
    /// Returns DataQueryCache.Count, the same cache passed into every container this provider
    /// builds.
    /// </summary>
    public Int32 CacheDepth { get { return DataQueryCache.Count; } }
    public IDataQueryCache DataQueryCache { get { return _dataQueryCache; } }

    
    /// <summary>
    /// Builds expression-tree calls into a provider instance: each method emits a call on
    /// compileContext.DataProviderExpr, so the provider is supplied when the compiled function runs
    /// while the MethodInfo is fixed here.
    /// </summary>
    public static class Expressions
    {
      private static readonly MethodInfo GetMailServerConnectionMethodInfo;
      private static readonly MethodInfo GetValueListMethodInfo;
      private static readonly MethodInfo GetXmlDocumentMethodInfo;
      private static readonly MethodInfo GetTableMethodInfo;
      private static readonly MethodInfo GetSqlQueryMethodInfo;
      private static readonly MethodInfo GetXPathQueryMethodInfo;
      private static readonly MethodInfo GetAdHocValueListMethodInfo;
      private static readonly MethodInfo GetSoapProxyMethodInfo;
      private static readonly MethodInfo GetRestServiceMethodInfo;
      private static readonly MethodInfo GetRestOperationMethodInfo;

      /// <summary>
      /// Binding a method group to a typed Func picks the exact overload; the throwaway instance
      /// from the private constructor only supplies a receiver, and its null fields are never read
      /// here.
      /// </summary>
      static Expressions()
      {
        var ro = new RuleSessionDataProvider();
        GetMailServerConnectionMethodInfo = ((Func<IMailServerInfo, IMailServerConnection>)ro.GetMailServerConnection).Method;
        // The Func type lists all six parameters, in the order GetValueList below supplies engine,
        // frame id, info, the two dates and the pass-through arguments.
        GetValueListMethodInfo = ((Func<RuleEngine, long, IValueListInfo, DateTime?, DateTime?, PassThruQueryParameter[], ValueListDataContainer>)ro.GetValueList).Method;
        GetXmlDocumentMethodInfo = ((Func<IXmlDocumentInfo, DateTime?, DateTime?, IXmlDocumentContainer>)ro.GetXmlDocument).Method;
        GetTableMethodInfo = ((Func<ITableInfo, DateTime?, DateTime?, ITableDataContainer>)ro.GetTable).Method;
        GetSqlQueryMethodInfo = ((Func<ISqlQueryInfo, DateTime?, DateTime?, IQueryDataContainer>)ro.GetSqlQuery).Method;
        GetXPathQueryMethodInfo = ((Func<IXPathQueryInfo, DateTime?, DateTime?, IQueryDataContainer>)ro.GetXPathQuery).Method;
        GetAdHocValueListMethodInfo = ((Func<IInfo, IEnumerable<string>, ValueListDataContainer>)ro.GetAdhocValueList).Method;
        GetSoapProxyMethodInfo = ((Func<IWebServiceInfo, ISoapProxy>)ro.GetSoapProxy).Method;
        GetRestServiceMethodInfo = ((Func<IRestServiceInfo, RestServiceSettings>)ro.GetRestServiceSettings).Method;
        GetRestOperationMethodInfo = ((Func<IRestOperationInfo, RestOperationSettings>)ro.GetRestOperationSettings).Method;
      }

      public static Expression GetMailServerConnection(FunctionCompileContext compileContext, IMailServerInfo info)
      {
        // Registering the info as a constant fixes it into the compiled function, while the
        // provider itself stays an expression.
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetMailServerConnectionMethodInfo, compileContext.RegisterConstant(info));
      }

      public static Expression GetRestServiceSettings(FunctionCompileContext compileContext, IRestServiceInfo info)
      {
        return Expression.Call(compileContext.DataProviderExpr, GetRestServiceMethodInfo, compileContext.RegisterConstant(info));
      }

      public static Expression GetRestOperationSettings(FunctionCompileContext compileContext, IRestOperationInfo info)
      {
        return Expression.Call(compileContext.DataProviderExpr, GetRestOperationMethodInfo, compileContext.RegisterConstant(info));
      }

      public static Expression GetValueList(FunctionCompileContext compileContext, Expression info, Expression effectiveDate, Expression createdDate, Expression passThroughArgs)
      {
        // The engine and frame id come from the compile context rather than the caller, in the
        // order GetValueList declares them.
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetValueListMethodInfo, compileContext.EngineExpr, compileContext.FrameIdExpr, info, effectiveDate, createdDate, passThroughArgs);
      }

      public static Expression GetXmlDocument(FunctionCompileContext compileContext, Expression info, Expression effectiveDate, Expression createdDate)
      {
        // The info and dates are expressions here, so they can be computed when the rule runs,
        // unlike the constant infos of the mail, SOAP and REST calls.
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetXmlDocumentMethodInfo, info, effectiveDate, createdDate);
      }
      public static Expression GetTable(FunctionCompileContext compileContext, Expression info, Expression effectiveDate, Expression createdDate)
      {
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetTableMethodInfo, info, effectiveDate, createdDate);
      }
      public static Expression GetSqlQuery(FunctionCompileContext compileContext, Expression info, Expression effectiveDate, Expression createdDate)
      {
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetSqlQueryMethodInfo, info, effectiveDate, createdDate);
      }
      public static Expression GetXPathQuery(FunctionCompileContext compileContext, Expression info, Expression effectiveDate, Expression createdDate)
      {
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetXPathQueryMethodInfo, info, effectiveDate, createdDate);
      }
      public static Expression GetAdHocValueList(FunctionCompileContext compileContext, IInfo info, Expression valueArray)
      {
        // Binds to the IEnumerable<string> overload chosen in the static constructor, so
        // valueArray has to match that parameter type.
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetAdHocValueListMethodInfo, compileContext.RegisterConstant(info), valueArray);
      }
      public static Expression GetSoapProxy(FunctionCompileContext compileContext, IWebServiceInfo info)
      {
        return ExpressionFactory.Call(compileContext.DataProviderExpr, GetSoapProxyMethodInfo, compileContext.RegisterConstant(info));
      }
    }
    
  }
}
