/*
 * Describes a database endpoint either by a connection string plus a provider type name, or by a
 * live IDbConnection or IDbTransaction handed to a constructor. Only the strings and settings are
 * XML-serialized; live objects are marked NonSerialized, and DbTransaction reports when a recorded
 * transaction did not survive serialization. DbConnectionTypeName holds a "Namespace.Type,
 * Assembly" string that drives DbType, the OLE DB conversion, and the reflection-based creation of
 * new connections in DbConnection. The class also acts as a schema endpoint, keeping an
 * EntityDefsInfo whose import state is checked during validation.
 */
namespace IxbeLix.Repository.EndPoints {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Reflection;
	using System.Text.RegularExpressions;
	using System.Xml.Serialization;
	using IxbeLix.Common.Exceptions;
	using IxbeLix.Repository.Attributes;
	using IxbeLix.Repository.Data;
	using IxbeLix.Repository.Differences;
	using IxbeLix.Repository.Utilities;

	[Serializable, XmlType(Namespace = "http://www.ixbelix.com/XmlSchema/Schema")]
	public class DatabaseConnection : EndPointDef, IDataSetSchemaEndPoint, ISchemaEndPoint, ISchemaEndPointInternal {

		////////////////////////////////////////////////////////////////////////////////
		// fields
		////////////////////////////////////////////////////////////////////////////////

		private string _connectionString;
		/// <summary>
		/// Defaults to OleDbConnection in the string-based constructors; set from the object's real
		/// type when a connection or transaction is passed.
		/// </summary>
		private string _dbConnectionTypeName;
		private string _dbTransactionTypeName;
		/// <summary>
		/// Fixed at construction; when true, the live objects take precedence and ConnectionString
		/// can no longer be set.
		/// </summary>
		private readonly bool _dbConnectionPassedToCtor;

		private const bool CreateChildFieldsDefault = true;
		private bool _createChildFields = CreateChildFieldsDefault;
		private const bool IgnoreReadonlySettingsDefault = false;
		private bool _ignoreReadonlySettings;
		[NonSerialized]
		private IDbConnection _dbConnection;
		[NonSerialized]
		private IDbTransaction _dbTransaction;
		/// <summary>
		/// Created on first read by the EntityDefsInfo getter.
		/// </summary>
		private EntityDefsInfo _entityDefsInfo;
		private const bool IsSchemaDefiningDefault = false;
		private bool _isSchemaDefining;

		/// <summary>
		/// Forwards rename notifications to XmlSchemaDef so this endpoint's entity definitions
		/// follow the rename.
		/// </summary>
		void ISchemaEndPointInternal.OnDefRenaming(RuleRepositoryDefRenameEventArgs e) {
			XmlSchemaDef.EntityDefInfoOnDefRenaming(this, this.EntityDefsInfo, e);
		}

		////////////////////////////////////////////////////////////////////////////////
		// ctor
		////////////////////////////////////////////////////////////////////////////////

		public DatabaseConnection() {
			// New instances without a live connection default to OLE DB.
			_dbConnectionTypeName = GetFqNameFromType(typeof(System.Data.OleDb.OleDbConnection));
		}

		public DatabaseConnection(string connectionString) {
			_connectionString = connectionString;
			_dbConnectionTypeName = GetFqNameFromType(typeof(System.Data.OleDb.OleDbConnection));
		}

		public DatabaseConnection(string name, string connectionString) : base(name) {
			_connectionString = connectionString;
			_dbConnectionTypeName = GetFqNameFromType(typeof(System.Data.OleDb.OleDbConnection));
		}

		/// <summary>
		/// A null connection leaves the type name and connection unset, and the object is treated
		/// as not having been handed a connection.
		/// </summary>
		public DatabaseConnection(string endPointName, IDbConnection dbConnection) : base(endPointName) {
			if(dbConnection != null) {
				_dbConnectionTypeName = GetFqNameFromType(dbConnection.GetType());
				_dbConnection = dbConnection;
				_dbConnectionPassedToCtor = true;
			}
		}

		/// <summary>
		/// The connection is taken from the transaction; if that is null, only the transaction type
		/// name is recorded.
		/// </summary>
		public DatabaseConnection(string endPointName, IDbTransaction dbTransaction) : base(endPointName) {
			if(dbTransaction != null) {
				_dbTransactionTypeName = GetFqNameFromType(dbTransaction.GetType());
				_dbTransaction = dbTransaction;
				_dbConnection = _dbTransaction.Connection;
				if(_dbConnection != null)
					_dbConnectionTypeName = GetFqNameFromType(_dbConnection.GetType());
				_dbConnectionPassedToCtor = true;
			}
		}

        internal bool DbConnectionPassedToCtor {
            get { return _dbConnectionPassedToCtor; }
        }

        public override bool SupportsOverrideString {
            get { return true; }
        }

        #region private nethods
        private string GetFqNameFromType(Type type)
        {
            // Produces "Namespace.Type, Assembly" with a space after the comma. dbTypeImpl
            // removes that space before comparing, so names built here are recognised there.
            return type.FullName + ", " + type.GetTypeInfo().Assembly.GetName().Name;
        }
        #endregion

		////////////////////////////////////////////////////////////////////////////////
		// public
		// properties
		////////////////////////////////////////////////////////////////////////////////
		#region public properties

		public override EndPointType EndPointType {
			get {
				return EndPointType.DatabaseConnection;
			}
		}


		[ModelProperty]
		public bool CreateChildFields {
			get {
				return _createChildFields;
			}
			set {
				_createChildFields = value;
			}
		}

		/// <summary>
		/// XmlSerializer pattern: because the default is true, the element is written only when
		/// CreateChildFields is false; the empty setter ignores the value supplied on read.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool CreateChildFieldsSpecified {
			get {
                return !this.CreateChildFields;
			}
			set {
			}
		}

        
        [ModelProperty]
        public bool IgnoreReadonlySettings {
            get {
                return _ignoreReadonlySettings;
            }
            set {
                _ignoreReadonlySettings = value;
            }
        }

		/// <summary>
		/// Written only when IgnoreReadonlySettings is true, matching its false default.
		/// </summary>
		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool IgnoreReadonlySettingsSpecified {
			get {
				return this.IgnoreReadonlySettings;
			}
			set {
			}
		}


		/// <summary>
		/// Only ConnectionString is checked here; an empty or missing string is an error, and every
		/// other name is passed to the base class.
		/// </summary>
		protected override string ValidateProperty(string name) {
			string err = null;

			if(name == "ConnectionString") {
				if(string.IsNullOrEmpty(this.ConnectionString)) {
					err = "Connection string must have a value.";
				}
			}
			else {
				err = base.ValidateProperty(name);
			}

			return err;
		}

		[ModelProperty]
		public virtual string ConnectionString {
			// Precedence: the transaction's connection, then the live connection, then the stored
			// string, with null reported as empty.
			get {
				if(_dbTransaction != null)
					return _dbTransaction.Connection.ConnectionString;

				if(_dbConnection != null)
					return _dbConnection.ConnectionString;

				return _connectionString ?? string.Empty;
			}
			// Raises the change event only when the stored string is replaced.
			set {
				if(_dbTransaction != null)
					throw new RuleException("Setting ConnectionString of passed transaction object not supported.");

				if(_dbConnection != null && _dbConnectionPassedToCtor)
					throw new RuleException("Setting ConnectionString of passed connection object not supported.");

				// Reached when a connection is held without having been passed to a constructor;
				// an identical string leaves everything as is, otherwise that connection is
				// disposed and dropped.
				if(_dbConnection != null) {
					if(value == _dbConnection.ConnectionString) {
						return;
					}

					_dbConnection.Dispose();
					_dbConnection = null;
				}

				_connectionString = value;
				OnPropertyChanged("ConnectionString");
			}
		}

       
		/// <summary>
		/// Picks the conversion by a prefix match on DbConnectionTypeName; any provider other than
		/// OLE DB, SqlClient or the managed Oracle client throws.
		/// </summary>
		[Obfuscation]
		internal string GetOleDbConnString() {
			if(this.DbConnectionTypeName.StartsWith(typeof(System.Data.OleDb.OleDbConnection).FullName)) {
				return this.ConnectionString;
			}
			if(this.DbConnectionTypeName.StartsWith(typeof(System.Data.SqlClient.SqlConnection).FullName)) {
				return ConvSqlServerToOleDbConnString(this.ConnectionString);
			}
			if(this.DbConnectionTypeName.StartsWith("Oracle.ManagedDataAccess.Client.OracleConnection")) {
				return ConvOracleToOleDbConnString(this.ConnectionString);
			}

			throw new RuleException("Unsupported GetOleDbConnString conversion: '" + this.DbConnectionTypeName + "'");
        }

        /// <summary>
        /// Prefixes an OLE DB provider clause, e.g. Data Source=srv;Integrated Security=SSPI
        /// becomes Provider=SQLOLEDB.1;Data Source=srv;Integrated Security=SSPI. Null passes
        /// through as null.
        /// </summary>
        private static string ConvSqlServerToOleDbConnString(string sqlServerConnString) {
			if(sqlServerConnString == null)
				return sqlServerConnString;

			return "Provider=SQLOLEDB.1;" + sqlServerConnString;
		}

		/// <summary>
		/// Same approach as the SQL Server case, with the Oracle OLE DB provider prefix.
		/// </summary>
		private static string ConvOracleToOleDbConnString(string oracleConnString) {
			if(oracleConnString == null)
				return oracleConnString;

			return "Provider=MSDAORA.1;" + oracleConnString;
		}


        
		/// <summary>
		/// Setting a non-null value also makes this endpoint its parent.
		/// </summary>
		[ModelProperty]
		public EntityDefsInfo EntityDefsInfo {
			get {
				if(_entityDefsInfo == null)
					_entityDefsInfo = new EntityDefsInfo();

				return _entityDefsInfo;
			}
			set {
				_entityDefsInfo = value;

				if(value != null)
					value.Parent = this;
			}
		}

        /// <summary>
        /// True only when an EntityDefsInfo exists and holds at least one entry, so an empty or
        /// unset one is not written.
        /// </summary>
        [XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool EntityDefsInfoSpecified {
            get {
                return _entityDefsInfo != null && (_entityDefsInfo == null || _entityDefsInfo.EntityDefInfos.Count != 0);
            }
            set { }
        }


        
		[ModelProperty]
		public bool IsSchemaDefining {
			get {
				return _isSchemaDefining;
			}
			set {
				_isSchemaDefining = value;
			}
		}

		[XmlIgnore]
        [EditorBrowsable(EditorBrowsableState.Never)]
		public bool IsSchemaDefiningSpecified {
			get {
				return this.IsSchemaDefining;
			}
			set {
			}
		}

		/// <summary>
		/// Alias of IsSchemaDefining; reading or writing either changes the same field.
		/// </summary>
		public bool SchemaIsActivated {
			get {
				return this.IsSchemaDefining;
			}
			set {
				this.IsSchemaDefining = value;
			}
		}

		EntityDefsInfo ISchemaEndPoint.EntityDefsInfo {
			get {
				return this.EntityDefsInfo;
			}
		}


		string ISchemaEndPoint.Name {
			get {
				return this.Name;
			}
		}


		bool ISchemaEndPoint.SupportCircularReferences {
			get {
				return true;
			}
		}

		/// <summary>
		/// Uses only the stored string, not the connection string of a live connection or
		/// transaction.
		/// </summary>
		[XmlIgnore]
		public override string EndPointDescription {
			get {
				return _connectionString ?? string.Empty;
			}
		}

		/// <summary>
		/// A recorded transaction type name with no live object means the instance came through
		/// serialization, where the NonSerialized field is lost; that case throws instead of
		/// returning null.
		/// </summary>
		[XmlIgnore]
		public IDbTransaction DbTransaction {
			get {
				if(_dbTransactionTypeName != null && _dbTransaction == null)
					throw new RuleException("Transaction was passed in but transaction is null, probably due to this object having been serialized");

				return _dbTransaction;
			}
		}
		/// <summary>
		/// Text after the first comma, trimmed; null when there is no comma. Example:
		/// System.Data.SqlClient.SqlConnection, System.Data gives System.Data.
		/// </summary>
		private static string GetAssemblyName(string connString)
		{
			Regex commaOnly = new Regex(",");

			string[] components = commaOnly.Split(connString);
			if (components.Length >= 2)
			{
				return components[1].Trim();
			}
			return null;
		}

		/// <summary>
		/// Text before the first comma, trimmed, e.g. System.Data.SqlClient.SqlConnection.
		/// </summary>
		private static string GetAssemblyClassName(string connString)
		{
			Regex commaOnly = new Regex(",");

			string[] components = commaOnly.Split(connString);
			if (components.Length >= 1)
			{
				return components[0].Trim();
			}
			return null;
		}

		/// <summary>
		/// A connection passed to a constructor is returned as is. Otherwise each read builds a
		/// new, unopened connection by reflection from DbConnectionTypeName using the stored
		/// string; the caller owns and must dispose it. Returns null when the assembly cannot be
		/// loaded.
		/// </summary>
		[XmlIgnore]
		public IDbConnection DbConnection {
			get {
				if(_dbConnectionPassedToCtor) {
					return _dbConnection;
				}
				System.Reflection.Assembly autoExtractAssembly = AssemblyLoaderUtility.LoadAssembly(GetAssemblyName(this.DbConnectionTypeName), null);

				if (autoExtractAssembly == null)
					return null;

				// The class name must be known in the loaded assembly; this line does not check
				// GetType for null.
				IDbConnection conn = (IDbConnection)Activator.CreateInstance(autoExtractAssembly.GetType(GetAssemblyClassName(this.DbConnectionTypeName)));

				conn.ConnectionString = _connectionString ?? string.Empty;

				return conn;
			}
		}

		#endregion

		////////////////////////////////////////////////////////////////////////////////
		// public
		// properties: advanced
		////////////////////////////////////////////////////////////////////////////////
		#region public properties: advanced

		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlAttribute, ModelProperty]
		public string DbConnectionTypeName {
			get {
				return _dbConnectionTypeName;
			}
			set {
				_dbConnectionTypeName = value;
				OnPropertyChanged("DbConnectionTypeName");
				OnPropertyChanged("DbType");
			}
		}

		#endregion

		////////////////////////////////////////////////////////////////////////////////
		// public
		// properties: specialty
		////////////////////////////////////////////////////////////////////////////////
		#region public properties: specialty

		private AnyDbType dbTypeImpl {
			// Removes ", " so names with or without the space after the comma both match; any
			// other name maps to Other.
			get {
				switch(this.DbConnectionTypeName == null ? null : this.DbConnectionTypeName.Replace(", ", ",")) {
				case "System.Data.OleDb.OleDbConnection,System.Data":
					return AnyDbType.OleDb;

				case "Oracle.ManagedDataAccess.Client.OracleConnection,Oracle.ManagedDataAccess":
					return AnyDbType.OracleODPClient;

				case "System.Data.SqlClient.SqlConnection,System.Data":
					return AnyDbType.SqlClient;

				default:
					return AnyDbType.Other;
				}
			}
			// OracleClient and OracleODPClient store the same name, so OracleClient reads back as
			// OracleODPClient. Any other value stores a bare comma, which reads back as Other.
			// Each assignment goes through DbConnectionTypeName and raises both change events.
			set {
				switch(value) {
				case AnyDbType.OleDb:
					this.DbConnectionTypeName = "System.Data.OleDb.OleDbConnection,System.Data";
					break;
				case AnyDbType.OracleClient:
				case AnyDbType.OracleODPClient:
					this.DbConnectionTypeName = "Oracle.ManagedDataAccess.Client.OracleConnection,Oracle.ManagedDataAccess";
					break;
				case AnyDbType.SqlClient:
					this.DbConnectionTypeName = "System.Data.SqlClient.SqlConnection,System.Data";
					break;
				default:
					this.DbConnectionTypeName = ",";
					break;
				}
			}
		}

		/// <summary>
		/// Public face of dbTypeImpl; not serialized, since DbConnectionTypeName already carries
		/// the same information.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlIgnore]
		public AnyDbType DbType {
			get {
				return dbTypeImpl;
			}
			set {
				dbTypeImpl = value;
			}
		}

		/// <summary>
		/// Serialized as an attribute even though the transaction object itself is not;
		/// DbTransaction relies on that to detect a transaction lost in serialization.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[XmlAttribute]
		public string DbTransactionTypeName {
			get {
				return _dbTransactionTypeName;
			}
			set {
				_dbTransactionTypeName = value;
			}
		}

		#endregion

		////////////////////////////////////////////////////////////////////////////////
		// public
		// methods
		////////////////////////////////////////////////////////////////////////////////
		#region public methods

		protected override bool FindModifiedDifferences(RuleRepositoryDefBase editedDef, RuleRepositoryDifferenceMessageCollection messages) {
			// Only the connection string is compared; the cast throws if editedDef is not a
			// DatabaseConnection.
			bool anyDiffs = false;
			DatabaseConnection diff = (DatabaseConnection)editedDef;

			if(this.ConnectionString != diff.ConnectionString) {
				anyDiffs = true;
				AddStandardChangeMessage(messages, "connection", this.ConnectionString, diff.ConnectionString);
			}

			return anyDiffs;
		}

		/// <summary>
		/// The entity definitions are the only child collection; reading EntityDefsInfo creates it
		/// if needed.
		/// </summary>
		public override RuleRepositoryDefCollection[] GetAllChildCollections() {
			return new RuleRepositoryDefCollection[] {
				this.EntityDefsInfo.EntityDefInfos
			};
		}

		/// <summary>
		/// The same class is shown under two names depending on whether it defines a schema.
		/// </summary>
		[XmlIgnore]
        public override string AuthoringElementTypeName {
            get {
                if(this.IsSchemaDefining)
                    return "Database Schema";

                return "Database Connection";
            }
        }

		#endregion

        /// <summary>
        /// The copy shares the same live connection and transaction objects as the original, and
        /// its entity definitions are marked as not yet synced.
        /// </summary>
        public override RuleRepositoryDefBase Copy() {
			DatabaseConnection cpy = (DatabaseConnection)base.Copy();

			cpy._dbConnection = _dbConnection;
			cpy._dbTransaction = _dbTransaction;
			cpy.EntityDefsInfo.ClearHasBeenSynced();

			return cpy;
		}

		/// <summary>
		/// Schema elements whose last valid import has not been synced produce an error carrying
		/// the import date.
		/// </summary>
		internal override void CheckForValidationErrors(List<CompileError> errors) {
			base.CheckForValidationErrors(errors);

			if(this.IsSchemaElement) {
				if(this.EntityDefsInfo.ValidImportExists() && !this.EntityDefsInfo.LastImportHasBeenSynced()) {
					errors.Add(RepositoryValidationErrors.EndpointNotSynchronizedToSchemaSinceLastImport(this, "Database Schema", this.Name, this.EntityDefsInfo.LastImportDateTime.ToShortDateString()));
				}
			}
		}

		/// <summary>
		/// This endpoint supplies no schema cache.
		/// </summary>
		ISchemaCache ISchemaEndPointInternal.BuildSchemaCache(ISchemaEndPointInternal endPointOverride) {
			return null;
		}

		bool ISchemaEndPoint.BindEnumerationFieldsToValueLists {
			get {
                return false;
            }
		}

		bool ISchemaEndPoint.CreateConstraintsForEnumerationFields {
			get {
                return false;
            }
		}

        /// <summary>
        /// Supported for the IxbeLix platform, for no platform check, or whenever this is a schema
        /// element; otherwise a not-supported error is built for this endpoint and false is
        /// returned.
        /// </summary>
        internal override bool SupportsPlatform(IxbeLix.Repository.Platforms.PlatformValidation platform, out IxbeLix.Repository.Infos.BuildErrorMessage error) {
			if(platform == IxbeLix.Repository.Platforms.PlatformValidation.IxbeLix || platform == IxbeLix.Repository.Platforms.PlatformValidation.None || this.IsSchemaElement) {
				error = null;
				return true;
			}
			error = IxbeLix.Repository.Infos.AuthoringErrorMessages.Factory.PlatformNotSupportedEndPoint(this.Name, IxbeLix.Repository.Platforms.PlatformValidation.JavaScript.ToString());
			return false;
		}
	}
}
