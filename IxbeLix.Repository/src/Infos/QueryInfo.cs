/*
 * Builds SQL query infos from authored query definitions and holds them. Load_SqlQueryDef checks
 * the settings and hands each definition to the database loader or the inline-table loader. Each
 * loader validates its inputs before adding a DatabaseSqlQueryInfo or a TableSqlQueryInfo to the
 * rule app's data infos. It then adds one parameter info per authored parameter and sets the
 * command type and result data type. The parameter collection flags its owning query on every
 * change and caches a read-only copy, which ISqlQueryInfo hands out until the next change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;
using System.Data;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlySqlQueryInfoParametersCollection : ReadOnlyInfoCollection<IParameterInfo>, ISqlQueryInfoParametersCollection
	{
		internal ReadOnlySqlQueryInfoParametersCollection(System.Collections.Generic.List<IParameterInfo> inner)
			: base(inner)
		{

		}
	}

	internal class SqlQueryInfoParametersCollection : InfoCollection<ParameterInfo, IParameterInfo>
	{
		#region ctor
		/// <summary>
		/// Passes the parent query's Provider to the base collection and keeps the parent so that
		/// changes can be reported back to it.
		/// </summary>
		public SqlQueryInfoParametersCollection(SqlQueryInfo parentInfo)
			: base(parentInfo.Provider, null)
		{
			SqlQueryInfo = parentInfo;
		}
		#endregion

		#region Overrides

		#region _onCollectionChanged
		/// <summary>
		/// Each change marks the owning query as having parameters and drops the cached read-only
		/// copy, so the next ReadOnly read rebuilds it from the current members. Without the reset,
		/// callers would keep seeing the old list.
		/// </summary>
		protected override void _onCollectionChanged(CollectionChangeEventArgs e)
		{
			SqlQueryInfo.Parameters_HasMembers = true;
			_readOnlyCopy = null;
			base._onCollectionChanged(e);
		}
		#endregion
		#endregion

		#region Properties
		public SqlQueryInfo SqlQueryInfo { get; private set; }
		private ReadOnlySqlQueryInfoParametersCollection _readOnlyCopy = null;

		/// <summary>
		/// Built lazily from ToReadOnlyList on the first read and reused until a collection change
		/// clears the cache.
		/// </summary>
		public ReadOnlySqlQueryInfoParametersCollection ReadOnly
		{
			get
			{
				if (_readOnlyCopy == null)
				{
					_readOnlyCopy = new ReadOnlySqlQueryInfoParametersCollection(this.ToReadOnlyList());
				}
				return _readOnlyCopy;
			}
		}
		#endregion
	}

	internal abstract class SqlQueryInfo : DataInfo, ISqlQueryInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
			// The parameter collection is created only here, so Parameters returns null until
			// Initialize has run.
			_parameters = new SqlQueryInfoParametersCollection(this);
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region ISqlQueryInfo

		ISqlQueryInfoParametersCollection ISqlQueryInfo.Parameters
		{
			get { return Parameters.ReadOnly; }
		}

		#endregion


		#region Properties
		public int CacheTimeout { get; set; }

		public Guid RuntimeDataHandlerId { get; set; }

		public string QueryText { get; set; }

		public DataTypeInfo ResultValueDataType { get; set; }

		private SqlQueryInfoParametersCollection _parameters = null;

		public SqlQueryInfoParametersCollection Parameters
		{
			get
			{
				return _parameters;
			}
		}

		public bool Parameters_HasMembers { get; set; }

		public SqlQueryCommandType CommandType { get; set; }
		#endregion

		#region GetIconName
		protected override string GetIconName()
		{
			return "SqlQuery";
		}
		#endregion

		#region LoadEngine extensions

		internal class SqlQueryDefLoader
		{
			#region Load_SqlQueryDef
			/// <summary>
			/// Entry point for one query definition. Missing settings are recorded against
			/// "SqlQuerySettings" and nothing is built. Otherwise the settings' source picks the
			/// database loader or the inline-table loader, and any other source value is recorded
			/// as an authoring error.
			/// </summary>
			internal static void Load_SqlQueryDef(InfoLoadEngine engine, SqlQueryDef queryDef)
			{
				if (queryDef.SqlQuerySettings == null)
				{
					BuildErrorMessage msg = AuthoringErrorMessages.Factory.QuerySettingsAreNull(queryDef.Name);
					engine.RecordAuthoringError(queryDef, "SqlQuerySettings", msg);
					return;
				}

				switch (queryDef.SqlQuerySettings.SqlQuerySource)
				{
					case SqlQuerySource.DatabaseEndPoint:
						Load_SqlQueryDefAgainstDatabase(engine, queryDef);
						break;
					case SqlQuerySource.InlineTable:
						Load_SqlQueryDefAgainstTable(engine, queryDef);
						break;
					default:
						BuildErrorMessage msg = AuthoringErrorMessages.Factory.UnexpectedSqlQuerySourcetype(queryDef.SqlQuerySettings.SqlQuerySource.ToString());
						engine.RecordAuthoringError(queryDef, msg);
						break;
				}
			}
			#endregion

			#region Load_SqlQueryDefAgainstTable
			/// <summary>
			/// Builds a query that runs over a table defined in the rule app. Text, parameters and
			/// cache duration are checked before the info is added, so a failure at that stage adds
			/// nothing. After that, the table name parsed from the query text must resolve to a
			/// TableInfo.
			/// </summary>
			private static void Load_SqlQueryDefAgainstTable(InfoLoadEngine engine, SqlQueryDef queryDef)
			{
				SqlQuerySettings def = queryDef.SqlQuerySettings;

				if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(queryDef, "QueryText", def.QueryText))
				{
					return;
				}

				if (!Ensure_NoParameterAuthoringErrors(engine, queryDef))
				{
					return;
				}

				if (!engine.AuthoringErrorCheckers.Ensure_ValidCacheDuration(def, "CacheDuration", def.CacheDuration))
				{
					return;
				}

				TableSqlQueryInfo info = engine.RuleAppInfo.DataInfos.AddNew<TableSqlQueryInfo>();
				engine.CreateSourceDefInfo(queryDef, info);

				info.Name = queryDef.Name;
				info.QueryText = def.QueryText;
				info.CacheTimeout = def.CacheDuration;

				// On this path every parameter is an input; the authored directions are not read.
				foreach (SqlQueryParmDef pDef in def.Parameters)
				{
					var parameterInfo = info.Parameters.AddNew();
					parameterInfo.ParameterName = pDef.Name;
					// Zero-based position: AddNew has just grown the collection, so the first
					// parameter gets 1 - 1 = 0 and the second gets 1.
					parameterInfo.ParameterIndex = info.Parameters.Count - 1;
					parameterInfo.ParameterType = engine.DataTypes.ResolveToPrimitiveDataType(pDef.DataType);
					parameterInfo.ParameterDirection = ParameterDirection.Input;
				}

				SetQueryCommandTypeAndResultDataType(engine, def, info);

				// Any exception from the parser is swallowed and leaves the name empty.
				// Unparseable text therefore ends at the UnableToParseQuery error below, recorded
				// against the settings' "TableName".
				string tableName = "";
				try
				{
					tableName = SqlQueryParser.ParseQueryTableName(info.QueryText);
				}
				catch (Exception)
				{
				}

				if (string.IsNullOrEmpty(tableName))
				{
					engine.RecordAuthoringError(queryDef.SqlQuerySettings, "TableName", AuthoringErrorMessages.Factory.UnableToParseQuery(info.QueryText));
					return;
				}

				TableInfo tableInfo;
				// On success the resolved table becomes the source table that TableSqlQueryInfo
				// consumes and whose RequiresVersionDatesToResolve it forwards.
				if (!engine.AuthoringErrorCheckers.Ensure_ResolveToTableInfo(queryDef, "TableName", tableName, out tableInfo))
				{
					return;
				}

				info.SourceTableInfo = tableInfo;
			}
			#endregion

			private static bool Ensure_NoParameterAuthoringErrors(InfoLoadEngine engine, SqlQueryDef queryDef)
			{
				SqlQuerySettings def = queryDef.SqlQuerySettings;
				// Lazy projection; it is enumerated only by the uniqueness check after the loop.
				var pNames = def.Parameters.Select(def2 => def2.Name);
				bool encounteredAuthoringErrors = false;

				foreach (SqlQueryParmDef pDef in def.Parameters)
				{
					// A blank name is reported once and skips the prefix check, so Name[0] is only
					// read from a non-blank name.
					if (string.IsNullOrWhiteSpace(pDef.Name))
					{
						engine.RecordAuthoringError(queryDef.SqlQuerySettings, "ParameterName", AuthoringErrorMessages.Factory.QueryParameterNameIsBlank());
						encounteredAuthoringErrors = true;
					}
					else if (!pDef.Name[0].EqualsAnyOf('@', '?', ':'))
					{
						engine.RecordAuthoringError(queryDef.SqlQuerySettings, "ParameterName", AuthoringErrorMessages.Factory.QueryParameterNameDoesNotStartWithAtSign(pDef.Name));
						encounteredAuthoringErrors = true;
					}

					// The type check runs independently of the name checks, so a single parameter
					// can record two errors.
					if (!engine.DataTypes.IsSupportedPrimitiveRepositoryDataType(pDef.DataType))
					{
						engine.RecordAuthoringError(queryDef.SqlQuerySettings, "ParameterType", AuthoringErrorMessages.Factory.QueryParameterDatatypeIsNotSupported(pDef.DataType.ToString(), pDef.Name));
						encounteredAuthoringErrors = true;
					}
				}


				if (!engine.AuthoringErrorCheckers.Ensure_ParameterNamesAreUnique(queryDef, "ParameterNames", pNames))
				{
					encounteredAuthoringErrors = true;
				}

				return encounteredAuthoringErrors == false;
			}

			#region Load_SqlQueryDefAgainstDatabase
			/// <summary>
			/// Builds a query sent through a named database endpoint connection. The connection is
			/// resolved first, then text, parameters and cache duration are checked, and any
			/// failure returns before the info is added. Unlike the table path, each parameter
			/// keeps its authored direction.
			/// </summary>
			private static void Load_SqlQueryDefAgainstDatabase(InfoLoadEngine engine, SqlQueryDef queryDef)
			{
				SqlQuerySettings def = queryDef.SqlQuerySettings;

				DatabaseConnectionInfo connectionInfo;
				if (!engine.AuthoringErrorCheckers.Ensure_ResolveToDatabaseEndpointConnection(queryDef, "Connection", def.DatabaseEndPointName, out connectionInfo))
				{
					return;
				}

				if (!engine.AuthoringErrorCheckers.Ensure_NonIsNullOrWhitespaceProperty(queryDef, "QueryText", def.QueryText))
				{
					return;
				}

				if (!Ensure_NoParameterAuthoringErrors(engine, queryDef))
				{
					return;
				}

				if (!engine.AuthoringErrorCheckers.Ensure_ValidCacheDuration(def, "CacheDuration", def.CacheDuration))
				{
					return;
				}

				DatabaseSqlQueryInfo info = engine.RuleAppInfo.DataInfos.AddNew<DatabaseSqlQueryInfo>();
				engine.CreateSourceDefInfo(queryDef, info);

				info.CacheTimeout = def.CacheDuration;
				info.Name = queryDef.Name;
				info.QueryText = def.QueryText;
				info.Connection = connectionInfo;

				foreach (SqlQueryParmDef pDef in def.Parameters)
				{
					var parameterInfo = info.Parameters.AddNew();
					parameterInfo.ParameterName = pDef.Name;
					parameterInfo.ParameterIndex = info.Parameters.Count - 1;
					parameterInfo.ParameterType = engine.DataTypes.ResolveToPrimitiveDataType(pDef.DataType);
					parameterInfo.ParameterDirection = ResolveParameterDirection(pDef.SQLQueryParameterDirection);

					// A return-value direction is recorded as an error, but the loop continues and
					// the parameter and query info stay added.
					if (parameterInfo.ParameterDirection == System.Data.ParameterDirection.ReturnValue)
					{
						engine.RecordAuthoringError(queryDef, AuthoringErrorMessages.Factory.AdhocErrorMessage("Return value parameter types are not supported"));
					}
				}

				SetQueryCommandTypeAndResultDataType(engine, def, info);
			}
			#endregion

			#region SetQueryCommandTypeAndResultDataType
			/// <summary>
			/// SelectValue resolves the authored return type to a primitive type. Execute fixes the
			/// result as Integer. Select becomes SelectRows with the unknown data type, because it
			/// yields rows rather than one value. Any other command type throws a BuildException
			/// instead of recording an authoring error.
			/// </summary>
			private static void SetQueryCommandTypeAndResultDataType(InfoLoadEngine engine, SqlQuerySettings querySettings, SqlQueryInfo queryInfo)
			{
				switch (querySettings.CommandType)
				{
					case IxbeLix.Repository.CommandType.SelectValue:
						queryInfo.ResultValueDataType = engine.DataTypes.ResolveToPrimitiveDataType(querySettings.ReturnDataType);
						queryInfo.CommandType = SqlQueryCommandType.SelectValue;
						break;
					case IxbeLix.Repository.CommandType.Execute:
						queryInfo.CommandType = SqlQueryCommandType.Execute;
						queryInfo.ResultValueDataType = engine.DataTypes.Integer;
						break;
					case IxbeLix.Repository.CommandType.Select:
						queryInfo.CommandType = SqlQueryCommandType.SelectRows;
						queryInfo.ResultValueDataType = engine.DataTypes.UnknownDataType;
						break;
					default:
						throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unknown sql query command type: '" + querySettings.CommandType.ToString() + "'"));
				}
			}
			#endregion

			#region ResolveParameterDirection
			/// <summary>
			/// One-to-one mapping onto System.Data.ParameterDirection; a value outside the four
			/// cases falls out of the switch into the BuildException.
			/// </summary>
			private static ParameterDirection ResolveParameterDirection(SqlQueryParmDef.ParameterDirection parameterDirection)
			{
				switch (parameterDirection)
				{
					case SqlQueryParmDef.ParameterDirection.Output:
						return ParameterDirection.Output;
					case SqlQueryParmDef.ParameterDirection.Input:
						return ParameterDirection.Input;
					case SqlQueryParmDef.ParameterDirection.InputOutput:
						return ParameterDirection.InputOutput;
					case SqlQueryParmDef.ParameterDirection.ReturnValue:
						return ParameterDirection.ReturnValue;
				}

				throw new BuildException(AuthoringErrorMessages.Factory.AdhocErrorMessage("Unhandled query parameter direction " + parameterDirection.ToString()));
			}
			#endregion
		}
		#endregion
	}
}
