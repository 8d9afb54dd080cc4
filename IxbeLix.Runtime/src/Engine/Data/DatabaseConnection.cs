/*
 * Runs SQL queries for the rule engine against an ADO.NET connection or an existing transaction.
 * DatabaseConnection creates or wraps the connection and picks a ConnectionProvider subclass from
 * the short runtime type name of the connection or transaction, and it times each call when
 * summary statistics are on. The provider opens a connection it owns, builds a command, binds
 * arguments written with '@' names, rewrites those names into the driver's own syntax, logs and
 * runs the command, then closes the connection again. Results come back as rows plus
 * output-parameter values keyed by their '@' names.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using IxbeLix.Repository.Infos;
using System.Text;
using System.Text.RegularExpressions;
using IxbeLix.Runtime.Configuration;

namespace IxbeLix.Runtime.Engine.Data
{
	internal sealed class DatabaseConnection : IDatabaseConnection
	{
		/// <summary>
		/// Loaded by name at runtime; if loading fails, the text is split at the first comma so the
		/// error gets the type name and, after skipping ", ", the assembly name.
		/// </summary>
		private const string OracleDatabaseClientAssmQualifiedTypeName = "Oracle.ManagedDataAccess.Client.OracleConnection, Oracle.ManagedDataAccess";

		private readonly IDatabaseConnectionInfo _info;
		/// <summary>
		/// Not readonly because ClosePriorConnection sets it to null.
		/// </summary>
		private ConnectionProvider _provider;

		/// <summary>
		/// Fixed types for SQL Server and OLE DB, one managed Oracle type for both Oracle provider
		/// kinds, and any other provider type resolved from DbConnectionTypeName; an unresolvable
		/// type throws an integration exception.
		/// </summary>
		private static IDbConnection GetConnection(IDatabaseConnectionInfo info, string connectionString)
		{
			// Well-known connection types
			switch (info.ProviderType)
			{
				case DatabaseConnectionProviderType.OleDb:
					return (IDbConnection)TypeUtils.CreateInstance(typeof(System.Data.OleDb.OleDbConnection), connectionString);

				case DatabaseConnectionProviderType.OracleClient:
				case DatabaseConnectionProviderType.OracleODPClient:
					var conType = TypeUtils.GetType(OracleDatabaseClientAssmQualifiedTypeName);
					if (conType == null)
					{
						var i = OracleDatabaseClientAssmQualifiedTypeName.IndexOf(',');
						throw IntegrationExceptionFactory.UnableToLoadDatabaseDriver(
							OracleDatabaseClientAssmQualifiedTypeName.Substring(0, i),
							OracleDatabaseClientAssmQualifiedTypeName.Substring(i + 2));
					}
					return (IDbConnection)TypeUtils.CreateInstance(conType, connectionString);

				case DatabaseConnectionProviderType.SqlClient:
					return (IDbConnection)TypeUtils.CreateInstance(typeof(System.Data.SqlClient.SqlConnection), connectionString);

				default:
					var customType = TypeUtils.GetType(info.DbConnectionTypeName);
					if (customType == null)
						throw IntegrationExceptionFactory.StateDatabaseUnableToInstantiateCustomADONETConnectionOfType(info.DbConnectionTypeName);
					return (IDbConnection)TypeUtils.CreateInstance(customType, connectionString);
			}
		}

		/// <summary>
		/// Matches on Type.Name without the namespace, so any class named "OracleConnection" gets
		/// the Oracle provider; unmatched names get the custom provider.
		/// </summary>
		private DatabaseConnection(IDatabaseConnectionInfo info, IDbConnection connection, bool ownsConnection)
		{
			_info = info;
			switch (connection.GetType().Name)
			{
				case "SqlConnection":
					_provider = new SqlServerConnectionProvider(connection, ownsConnection);
					break;
				case "OracleConnection":
					_provider = new OracleConnectionProvider(connection, ownsConnection);
					break;
				case "OleDbConnection":
					_provider = new OleDbConnectionProvider(connection, ownsConnection);
					break;
				default:
					_provider = new CustomDbConnectionProvider(connection, ownsConnection);
					break;
			}
		}

		/// <summary>
		/// The connection is created here, so it is always owned and is opened and closed around
		/// each query.
		/// </summary>
		public DatabaseConnection(IDatabaseConnectionInfo info)
			: this(info, GetConnection(info, info.ConnectionString), true)
		{
		}

		/// <summary>
		/// Goes through the IDbConnection overload, so ownership follows the new connection's State
		/// instead of being set to true.
		/// </summary>
		public DatabaseConnection(IDatabaseConnectionInfo info, string connectionString)
			: this(info, GetConnection(info, connectionString))
		{
		}

		/// <summary>
		/// Owned only if closed when wrapped: a connection the caller already opened is never
		/// opened or closed here, while a closed one is opened and closed around each query.
		/// </summary>
		public DatabaseConnection(IDatabaseConnectionInfo info, IDbConnection connection)
			: this(info, connection, connection.State == ConnectionState.Closed)
		{
		}

		/// <summary>
		/// The provider runs every command on the transaction's connection, enlists it in the
		/// transaction, and never owns or closes that connection.
		/// </summary>
		public DatabaseConnection(IDatabaseConnectionInfo info, IDbTransaction transaction)
		{
			_info = info;
			switch (transaction.GetType().Name)
			{
				case "SqlTransaction":
					_provider = new SqlServerConnectionProvider(transaction);
					break;
				case "OracleTransaction":
					_provider = new OracleConnectionProvider(transaction);
					break;
				case "OleDbTransaction":
					_provider = new OleDbConnectionProvider(transaction);
					break;
				default:
					_provider = new CustomDbConnectionProvider(transaction);
					break;
			}
		}

		public string Name
		{
			get { return _info.Name; }
		}

		public string ConnectionString
		{
			get { return _provider.ConnectionString; }
		}
		
		/// <summary>
		/// Without summary statistics the provider is called directly; otherwise the start time is
		/// taken first and the finally block records the call even when the provider throws.
		/// </summary>
		public DataQueryResultSet ExecuteRows(RuleEngine engine, IDataInfo queryInfo, long frameId, string query, DatabaseQueryArgument[] arguments)
		{
			if (!engine.ShouldInstrument_SummaryStats)
				return _provider.ExecuteRows(queryInfo, query, arguments);
			
			var start = engine.Timer.UtcNow;
			try
			{
				return _provider.ExecuteRows(queryInfo, query, arguments);
			}
			finally
			{
				engine.Instrument_ExternalExecute(queryInfo, start);
			}
		}

		public DataQueryExecuteResult Execute(RuleEngine engine, IDataInfo queryInfo, long frameId, string query, DatabaseQueryArgument[] arguments)
		{
			if (!engine.ShouldInstrument_SummaryStats)
				return _provider.Execute(queryInfo, query, arguments);
			
			var start = engine.Timer.UtcNow;
			try
			{
				return _provider.Execute(queryInfo, query, arguments);
			}
			finally
			{
				engine.Instrument_ExternalExecute(queryInfo, start);
			}
		}

		/// <summary>
		/// Can be called more than once; after the first call _provider is null, so Execute,
		/// ExecuteRows and ConnectionString must not be used again.
		/// </summary>
		public void ClosePriorConnection()
		{
			if(_provider == null)
				return;
			
			_provider.Dispose();
			_provider = null;
		}
	}

	/// <summary>
	/// Holds the shared execute path; subclasses only say whether '@' names are rewritten, whether
	/// parameters come from the query text or from the argument array, and what a native parameter
	/// name looks like.
	/// </summary>
	internal abstract class ConnectionProvider
	{
		/// <summary>
		/// Generic prefix used in query text and argument names; output values are reported under
		/// this prefix again after rewriting.
		/// </summary>
		const char CommonDbPrefix = '@';
		
		IDbConnection _connection;
		IDbTransaction _txn;
		/// <summary>
		/// True only when this provider opens and closes the connection itself.
		/// </summary>
		readonly bool _ownsConnection;
		
		protected abstract bool ParameterPreprocessingRequired { get; }
		protected abstract bool AddExplicitParametersFromQuery { get; }
		protected abstract string GetParameterName(string name);

		#region Debugging
		/// <summary>
		/// Masks Password and Pwd values before logging; if the string cannot be parsed, the whole
		/// string is replaced by asterisks instead of being logged.
		/// </summary>
		private static string MaskConnectionString(string connectionString)
		{
			try
			{
				var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
				foreach (var key in new[] { "Password", "Pwd" })
				{
					if (builder.ContainsKey(key))
						builder[key] = "*****";
				}
				return builder.ConnectionString;
			}
			catch (ArgumentException)
			{
				return "*****";
			}
		}

		/// <summary>
		/// Builds a debug dump of the connection, command text, timeout and every parameter; a null
		/// parameter value is shown as the text DBNull.
		/// </summary>
		private string BuildSQLLogging(IDbCommand command)
		{
			var sb = new StringBuilder();
			sb.Append(string.Format("/****** External Database Query Details ******/{0}", Environment.NewLine));
			sb.Append(string.Format("/****** Connection ******/{0}", Environment.NewLine));
			sb.Append(string.Format("{0}: {1}{2}", "Connection.ConnectionString", MaskConnectionString(command.Connection.ConnectionString), Environment.NewLine));
			sb.Append(string.Format("{0}", Environment.NewLine));
			sb.Append(string.Format("/****** Command ******/{0}", Environment.NewLine));
			sb.Append(string.Format("{0}: {1}{2}", "command.CommandText", command.CommandText, Environment.NewLine));
			sb.Append(string.Format("{0}: {1}{2}", "command.CommandTimeout", command.CommandTimeout, Environment.NewLine));
			sb.Append(string.Format("{0}", Environment.NewLine));

			foreach (IDataParameter dataParam in command.Parameters)
			{
				sb.Append(string.Format("/****** Parameter: {0} ******/{1}", dataParam.ParameterName, Environment.NewLine));
				sb.Append(string.Format("{0}: {1}{2}", "Parameter.Value", dataParam.Value ?? "DBNull", Environment.NewLine));
				sb.Append(string.Format("{0}: {1}{2}", "Parameter.DbType", dataParam.DbType, Environment.NewLine));
				sb.Append(string.Format("{0}: {1}{2}", "Parameter.Direction", dataParam.Direction, Environment.NewLine));
				sb.Append(string.Format("/************/{0}{0}", Environment.NewLine));
			}

			return sb.ToString();
		}
		#endregion

		/// <summary>
		/// Opening happens before the try, so an open failure is not wrapped and not followed by
		/// Close; anything thrown later becomes a DatabaseQueryError naming the query.
		/// </summary>
		private void Execute(IDataInfo queryInfo, string query, DatabaseQueryArgument[] arguments, Action<IDbCommand> processCommand)
		{
			if (_ownsConnection && _connection.State == ConnectionState.Closed)
				_connection.Open();

			try
			{
				using (var cmd = _connection.CreateCommand())
				{
					// Null for providers built from a connection, so their commands run outside
					// any transaction.
					cmd.Transaction = _txn;
					cmd.CommandText = query;
					cmd.CommandType = CommandType.Text;
					cmd.CommandTimeout = RuntimeConfig.DbCommandTimeout;

					if (arguments != null)
					{
						if (AddExplicitParametersFromQuery)
						{
							// Matches '@' followed by a letter and at least one more letter, digit
							// or underscore, so a one-letter name such as "@x" is not found. A
							// parameter is added for each occurrence in text order, so "a = @id or
							// b = @id" adds "@id" twice. The name lookup is case-sensitive, and
							// First throws when no argument has that exact name.
							var regEx = new Regex("@\\b[a-z][a-z0-9_]+\\b", RegexOptions.IgnoreCase);
							foreach (Match match in regEx.Matches(cmd.CommandText))
							{
								// find the parameter
								var parameter = arguments.First(info => info.ParameterInfo.ParameterName == match.Value);
								cmd.Parameters.Add(CreateDataParameterFromParameterInfo(cmd, parameter.ParameterInfo,
									parameter.ArgumentValue));
							}
						}
						else
						{
							// Every argument is added in array order, whether or not the query
							// text uses it.
							foreach (var arg in arguments)
								cmd.Parameters.Add(CreateDataParameterFromParameterInfo(cmd, arg.ParameterInfo, arg.ArgumentValue));
						}
					}

					// Convert the generic names to any string databases can support
					PreProcessQuery(cmd);

					// Logged before execution; Execute logs again afterwards so output values
					// appear.
					Logger.LogDebug(this, BuildSQLLogging(cmd));

					processCommand(cmd);
				}
			}
			catch (Exception ex)
			{
				throw IntegrationExceptionFactory.DatabaseQueryError(queryInfo.Name, ex.Message, ex);
			}
			finally
			{
				// Runs on success and failure, so an owned connection never stays open between
				// queries.
				if (_ownsConnection)
					_connection.Close();
			}
		}
		
		/// <summary>
		/// Sizes only non-input parameters, which need a buffer for the returned value; types not
		/// listed here, such as Object, keep the driver's default size.
		/// </summary>
		protected virtual void SetOutputParameterSize(IDbDataParameter p)
		{
			if (p.Direction != ParameterDirection.Input)
			{
				switch (p.DbType)
				{
					case DbType.Binary:
						p.Size = 8000;
						break;
					case DbType.Boolean:
						p.Size = 1;
						break;
					case DbType.Byte:
					case DbType.Currency:
					case DbType.Decimal:
					case DbType.Double:
					case DbType.Guid:
						//nothing
						break;
					case DbType.Date:
					case DbType.DateTime:
						p.Size = 8;
						break;
					case DbType.Int32:
					case DbType.Int64:
					case DbType.Int16:
						p.Size = 255;
						break;
					case DbType.String:
						p.Size = 4000;
						break;
				}
			}
		}

		/// <summary>
		/// The parameter type goes through the non-nullable CLR type and ToDbType. Decimal outputs
		/// get precision 28 and scale 9. Only Input and InputOutput parameters get a value; Output
		/// and ReturnValue ones are left for the driver to fill.
		/// </summary>
		private IDbDataParameter CreateDataParameterFromParameterInfo(IDbCommand cmd, IParameterInfo info, object value)
		{
			var parm = cmd.CreateParameter();
			parm.ParameterName = info.ParameterName;
			parm.Direction = info.ParameterDirection;
			parm.DbType = ToDbType(TypeUtils.ToCLRType(info.ParameterType, useNullableTypes: false));
			SetOutputParameterSize(parm);
			if (parm.Direction == ParameterDirection.Output || parm.Direction == ParameterDirection.InputOutput)
				if (parm.DbType == DbType.Decimal)
				{
					parm.Precision = 28;
					parm.Scale = 9;
				}

			if (info.ParameterDirection == ParameterDirection.Input || info.ParameterDirection == ParameterDirection.InputOutput)
				parm.Value = value;

			return parm;
		}

		private void PreProcessQuery(IDbCommand cmd)
		{
			if(!ParameterPreprocessingRequired)
				return;
			
			var queryBuilder = new StringBuilder(cmd.CommandText);
			foreach (IDataParameter dbParam in cmd.Parameters)
			{
				if (string.IsNullOrWhiteSpace(dbParam.ParameterName))
					continue;

				if(dbParam.ParameterName[0].Equals(CommonDbPrefix))
				{
					var commonParamName = dbParam.ParameterName.Substring(1);
					var nativeParamName = GetParameterName(commonParamName);
					var nativeParamSubName = nativeParamName.Length > 1 ? nativeParamName.Substring(1) : string.Empty;

					// Skip names that match except for parameter prefixes
					if(commonParamName == nativeParamSubName)
					{
						int nextIndex;
						int cursor = 0;
						// Positions are searched in the unchanged CommandText; they stay valid in
						// queryBuilder because each swap replaces one character with one
						// character.
						while((nextIndex = cmd.CommandText.IndexOf(dbParam.ParameterName, cursor, StringComparison.Ordinal)) != -1)
						{
							queryBuilder.Replace(dbParam.ParameterName[0], nativeParamName[0], nextIndex, 1);
							// Continues one past the match so the same '@' is not found again.
							cursor = nextIndex + 1;
						}
					}
					else
						queryBuilder.Replace(dbParam.ParameterName, nativeParamName);
					dbParam.ParameterName = nativeParamName;
				}
			}

			cmd.CommandText = queryBuilder.ToString();
		}
		
		/// <summary>
		/// CLR types without a match become DbType.Object, which SetOutputParameterSize gives no
		/// size.
		/// </summary>
		private static DbType ToDbType(Type type)
		{
			if (type == typeof(long))
				return DbType.Int64;
			if (type == typeof(decimal))
				return DbType.Decimal;
			if (type == typeof(bool))
				return DbType.Boolean;
			if (type == typeof(DateTime))
				return DbType.DateTime;
			if (type == typeof(Date))
				return DbType.Date;
			if (type == typeof(string))
				return DbType.String;
			
			return DbType.Object;
		}

		protected ConnectionProvider()
		{
		}

		protected ConnectionProvider(IDbConnection connection, bool ownsConnection)
			: this()
		{
			_connection = connection;
			_ownsConnection = ownsConnection;
			ConnectionString = connection.ConnectionString;
		}

		/// <summary>
		/// The connection is taken from the transaction and is never owned.
		/// </summary>
		protected ConnectionProvider(IDbTransaction txn)
			: this()
		{
			_txn = txn;
			_connection = _txn.Connection;
			_ownsConnection = false;
			ConnectionString = _connection.ConnectionString;
		}
		
		/// <summary>
		/// Closes only an owned connection that is not already closed; clearing the fields turns
		/// later calls into no-ops.
		/// </summary>
		public void Dispose()
		{
			if(_connection != null)
			{
				if (_ownsConnection && _connection.State != ConnectionState.Closed)
					_connection.Close();

				_connection = null;
				_txn = null;
			}
		}
		
		public DataQueryExecuteResult Execute(IDataInfo queryInfo, string query, DatabaseQueryArgument[] arguments)
		{
			var queryResult = int.MinValue;
			var outArgs = new System.Collections.Generic.List<Tuple<string, object>>();
			Action<IDbCommand> processCommand = cmd =>
				{
					queryResult = cmd.ExecuteNonQuery();
					foreach (var param in cmd.Parameters.Cast<IDataParameter>().Where(parm => parm.Direction != ParameterDirection.Input))
					{
						var key = param.ParameterName;
						if(ParameterPreprocessingRequired)
							key = CommonDbPrefix + param.ParameterName.Substring(1);
						outArgs.Add(Tuple.Create(key, param.Value));
					}
					Logger.LogDebug(this, BuildSQLLogging(cmd));
				};
			Execute(queryInfo, query, arguments, processCommand);
			var outArgsAccessor = new TupleValueAccessor(outArgs.ToArray());
			return new DataQueryExecuteResult(queryResult, outArgsAccessor);
		}

		/// <summary>
		/// Each row maps column names to values; a column with a blank name is keyed by its
		/// ordinal, so an unnamed second column becomes "1".
		/// </summary>
		public DataQueryResultSet ExecuteRows(IDataInfo queryInfo, string query, DatabaseQueryArgument[] arguments)
		{
			var rows = new System.Collections.Generic.List<ValueAccessor>();
			var outArgs = new System.Collections.Generic.List<Tuple<string, object>>();
			Action<IDbCommand> processCommand = cmd =>
			{
				// Output parameter values are read only after all rows, once the reader is closed;
				// some drivers fill them in only when the reader closes.
				using (var reader = cmd.ExecuteReader())
				{
					while (reader.Read())
					{
						var row = new AdHocValueAccessor();
						for (var i = 0; i < reader.FieldCount; i++)
						{
							var fieldName = reader.GetName(i);
							if (string.IsNullOrWhiteSpace(fieldName))
								row.Add(i.ToString(), reader[i]);
							else
								row.Add(fieldName, reader[fieldName]);
						}
						rows.Add(row);
					}
				}
				foreach (var param in cmd.Parameters.Cast<IDataParameter>().Where(parm => parm.Direction != ParameterDirection.Input))
				{
					var key = param.ParameterName;
					if (ParameterPreprocessingRequired)
						key = CommonDbPrefix + param.ParameterName.Substring(1);
					outArgs.Add(Tuple.Create(key, param.Value));
				}
			};
			Execute(queryInfo, query, arguments, processCommand);
			var outArgsAccessor = new TupleValueAccessor(outArgs.ToArray());
			return new DataQueryResultSet(rows.ToArray(), outArgsAccessor);
		}

		/// <summary>
		/// Copied from the connection at construction, so it is still available when it is read
		/// through the wrapping DatabaseConnection.
		/// </summary>
		public string ConnectionString { get; private set; }
	}

	/// <summary>
	/// Uses '@' natively, so names are not rewritten and every argument is bound in array order.
	/// </summary>
	internal sealed class SqlServerConnectionProvider : ConnectionProvider
	{
		const char ParameterPrefix = '@';

		public SqlServerConnectionProvider()
		{
		}

		public SqlServerConnectionProvider(IDbConnection conn, bool ownsConnection)
			: base(conn, ownsConnection)
		{
		}

		public SqlServerConnectionProvider(IDbTransaction txn)
			: base(txn)
		{
		}

		protected override bool ParameterPreprocessingRequired
		{
			get { return false; }
		}

		protected override bool AddExplicitParametersFromQuery
		{
			get { return false; }
		}

		protected override string GetParameterName(string name)
		{
			return ParameterPrefix + name;
		}
	}

	/// <summary>
	/// Uses ':' names; parameters are bound in the order they appear in the query text.
	/// </summary>
	internal sealed class OracleConnectionProvider : ConnectionProvider
	{
		const char ParameterPrefix = ':';
		
		public OracleConnectionProvider(IDbConnection conn, bool ownsConnection)
			: base(conn, ownsConnection)
		{
		}

		public OracleConnectionProvider(IDbTransaction txn)
			: base(txn)
		{
		}

		protected override bool ParameterPreprocessingRequired
		{
			get { return true; }
		}

		protected override bool AddExplicitParametersFromQuery
		{
			get { return true; }
		}

		protected override string GetParameterName(string name)
		{
			return ParameterPrefix + name;
		}
	}

	/// <summary>
	/// Uses positional "?" markers: every '@' name in the text and every parameter name becomes
	/// "?", which is why parameters are added once per occurrence in text order.
	/// </summary>
	internal sealed class OleDbConnectionProvider : ConnectionProvider
	{
		const char ParameterPrefix = '?';

		public OleDbConnectionProvider(IDbConnection conn, bool ownsConnection)
			: base(conn, ownsConnection)
		{
		}

		public OleDbConnectionProvider(IDbTransaction txn)
			: base(txn)
		{
		}

		protected override bool ParameterPreprocessingRequired
		{
			get { return true; }
		}

		protected override bool AddExplicitParametersFromQuery
		{
			get { return true; }
		}

		protected override string GetParameterName(string name)
		{
			return ParameterPrefix.ToString();
		}
	}

	/// <summary>
	/// Rewriting is on, but the native name equals the generic one, so the text stays the same;
	/// every argument is bound in array order.
	/// </summary>
	internal sealed class CustomDbConnectionProvider : ConnectionProvider
	{
		const char ParameterPrefix = '@';

		public CustomDbConnectionProvider(IDbConnection conn, bool ownsConnection)
			: base(conn, ownsConnection)
		{
		}

		public CustomDbConnectionProvider(IDbTransaction txn)
			: base(txn)
		{
		}

		protected override bool ParameterPreprocessingRequired
		{
			get { return true; }
		}

		protected override bool AddExplicitParametersFromQuery
		{
			get { return false; }
		}

		protected override string GetParameterName(string name)
		{
			return ParameterPrefix + name;
		}
	}

	/// <summary>
	/// Pairs a parameter definition with its value; the parameter name is what the query-text
	/// lookup matches, '@' included.
	/// </summary>
	internal sealed class DatabaseQueryArgument
	{
		private readonly IParameterInfo _parameterInfo;
		private readonly object _argumentValue;

		public DatabaseQueryArgument(IParameterInfo parameterInfo, object argumentValue)
		{
			_parameterInfo = parameterInfo;
			_argumentValue = argumentValue;
		}

		public IParameterInfo ParameterInfo
		{
			get { return _parameterInfo; }
		}

		public object ArgumentValue
		{
			get { return _argumentValue; }
		}
	}
}
