using System;
using System.Data;
using System.Linq;

using IxbeLix.Runtime.Engine;
using IxbeLix.Runtime.Engine.Data;
using IxbeLix.Runtime.Engine.Dependencies;
using IxbeLix.Repository;
using IxbeLix.Repository.Infos;

namespace IxbeLix.Runtime
{
	/// <summary>
	/// Class with methods for calling Value Lists, Inline Tables and native web
	/// services at runtime with additional pass-thru parameters.
	/// </summary>
	/// <remarks>
	/// Do not create an instance of this class. An instance is available on
	/// <see cref="RuleSession.DataManager"/>. This class has no public
	/// constructor.
	/// </remarks>
	public sealed class DataManager
	{
		private readonly Lazy<DependencyScope> _scope;
		private readonly IRuleApplicationInfo _ruleAppInfo;
		private readonly RuleSessionDataProvider _ruleSessionDataProvider;

		internal DataManager(Lazy<DependencyScope> scope, IRuleApplicationInfo ruleAppInfo, RuleSessionDataProvider dataProvider)
		{
			_scope = scope;
			_ruleAppInfo = ruleAppInfo;
			_ruleSessionDataProvider = dataProvider;
		}

		/// <summary>
		/// Gets the value list with the specified name. Value List will be current.
		/// </summary>
		/// <param name="name">Name of the value list to load.</param>
		/// <param name="passThruParameters">The parameter names and values that are passed into the query.</param>
		/// <returns>The value list.</returns>
		/// <remarks>The value list must exist in the rule application of the rule session.</remarks>
		public ValueList GetValueList(string name, params PassThruQueryParameter[] passThruParameters)
		{
			return GetValueList(name, null, passThruParameters);
		}

		/// <summary>
		/// Gets a value list with the specified name and versions.
		/// </summary>
		/// <param name="name">Name of the value list to load.</param>
		/// <param name="versionName">The name of the valueList version to use.</param>
		/// <param name="passThruParameters">The parameter names and values that are passed into the query.</param>
		/// <returns>The value list.</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="name"/> is null, empty or white space.</exception>
		/// <exception cref="InvalidOperationException">If the value list was not found in the rule application.</exception>
		public ValueList GetValueList(string name, string versionName, params PassThruQueryParameter[] passThruParameters)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException("name");
			}
			// SingleOrDefault throws if two value lists share the name, so names are assumed
			// unique within the rule application.
			IValueListInfo valueListInfo = _ruleAppInfo.DataInfos.OfType<IValueListInfo>().SingleOrDefault(info => info.Name == name);
			if (valueListInfo == null)
			{
				throw new InvalidOperationException("Value list '" + name + "' not found ixbelix application.");
			}
			// Null dates mean the current data is used. They are set only when a named version
			// resolves to a non-default version.
			DateTime? effectiveDate = null;
			DateTime? createdDate = null;
			
			if (valueListInfo.IsTableValueList)
			{
				ITableValueListInfo tableValueList = (ITableValueListInfo)valueListInfo;
				// This runs even when versionName is null. A null name is expected to resolve to
				// the default version.
				IDataVersionInfo versionInfo = tableValueList.SourceTable.GetMatchingVersion(versionName);
				if (!versionInfo.IsDefaultVersion)
				{
					effectiveDate = versionInfo.EffectiveAsOfDate;
					createdDate = versionInfo.CreatedAsOfDate;
				}
			}
			else if (valueListInfo.IsQueryValueList)
			{
				ISqlQueryValueListInfo queryValueList = (ISqlQueryValueListInfo)valueListInfo;
				// Query value lists not backed by a table have no versions, so the dates stay
				// null.
				if (queryValueList.SourceQuery is ITableSqlQueryInfo tableSqlQueryInfo)
				{
					IDataVersionInfo versionInfo = tableSqlQueryInfo.SourceTableInfo.GetMatchingVersion(versionName);
					if (!versionInfo.IsDefaultVersion)
					{
						effectiveDate = versionInfo.EffectiveAsOfDate;
						createdDate = versionInfo.CreatedAsOfDate;
					}
				}
			}

			// The zero passed here is a fixed argument to the provider; the engine is created
			// lazily on first use of the scope.
			return ValueList.New(_ruleSessionDataProvider.GetValueList(_scope.Value.Engine, 0, valueListInfo, effectiveDate, createdDate, passThruParameters));
		}

		/// <summary>
		/// Gets the inline table with the specified name. Data will be current.
		/// </summary>
		/// <param name="name">The name of the inline table to get.</param>
		/// <returns>The inline table data.</returns>
		/// <remarks>The inline table must exist in the rule application of the rule session.</remarks>
		public DataTable GetInlineTable(string name)
		{
			return GetInlineTable(name, null);
		}

		/// <summary>
		/// Gets an inline table with the specified name and versions.
		/// </summary>
		/// <param name="name">The name of the inline table to get.</param>
		/// <param name="versionName">The name of the inline table version to use.</param>
		/// <returns>The inline table data.</returns>
		/// <exception cref="ArgumentNullException">If <paramref name="name"/> is null, empty or white space.</exception>
		/// <exception cref="InvalidOperationException">If the inline table was not found in the the current rule app.</exception>
		public DataTable GetInlineTable(string name, string versionName)
		{
			if (string.IsNullOrWhiteSpace(name))
			{
				throw new ArgumentNullException("name");
			}
			// SingleOrDefault throws if two tables share the name.
			ITableInfo tableInfo = _ruleAppInfo.DataInfos.OfType<ITableInfo>().SingleOrDefault(info => info.Name == name);
			if (tableInfo == null)
			{
				throw new InvalidOperationException(String.Format("Inline table '{0}' not found ixbelix application.", name));
			}

			ITableDataContainer localDataContainer = null;
			// A null version name skips version lookup entirely and falls through to the current
			// data.
			if (versionName != null)
			{
				IDataVersionInfo versionInfo = tableInfo.GetMatchingVersion(versionName);
				if (!versionInfo.IsDefaultVersion)
				{
					localDataContainer = _ruleSessionDataProvider.GetTable(tableInfo, effectiveAsOfDate: versionInfo.EffectiveAsOfDate, createdAsOfDate: versionInfo.CreatedAsOfDate);
				}
			}
			// This also covers a named version that resolved to the default version, so the
			// current data is loaded.
			if (localDataContainer == null)
			{
				localDataContainer = _ruleSessionDataProvider.GetTable(tableInfo, effectiveAsOfDate: null, createdAsOfDate: null);
			}
			// Only inline tables can be returned as a DataTable. Any other container is reported
			// the same way as a missing table.
			InlineTableDataContainer dataContainer =  localDataContainer as InlineTableDataContainer;
			if (dataContainer == null)
			{
				throw new InvalidOperationException(String.Format("Inline table '{0}' not found ixbelix application.", name));
			}
			return ((InlineTableDataContainer)localDataContainer).Table;
		}
	}
}
