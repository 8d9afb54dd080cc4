/*
 * Holds a database provider choice and a connection string, plus an assembly name and provider
 * class name for providers outside the built-in set, and turns them into a replacement
 * DatabaseConnection endpoint. BuildEndPointDef picks one of four connection factories by
 * DataProvider. Each factory catches its own failures and returns either the new IDbConnection or
 * the caught Exception; BuildEndPointDef wraps that exception in a RuleException. The Oracle and
 * custom paths load an assembly by name and call a public constructor taking a single string
 * through reflection, while SQL Server and OLE DB connections are constructed directly.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;
using IxbeLix.Common.Exceptions;
using IxbeLix.Repository.Data;
using IxbeLix.Repository.Utilities;

using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace IxbeLix.Repository.EndPoints.Overrides
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Serializable]
	public class DatabaseOverrideInfo
		: OverrideInfo
	{
		// specifies the actual database provider being used
		AnyDbType _dataProvider;
		// Connection String Information
		string _connectionString;
		// Custom/Third Party provider class name.
		string _customAssemblyProviderClassName;
		// CustomAssembly Name;
		string _customAssemblyName;

		/// <summary>
		/// Simple assembly name that the Oracle path loads; the loaded assembly's GetName().Name
		/// must equal it exactly or the load is rejected.
		/// </summary>
		private static String _oracleProviderAssemblyName = "Oracle.ManagedDataAccess";
		/// <summary>
		/// Full type name looked up in that assembly; the type must expose a public constructor
		/// taking one string, the connection string.
		/// </summary>
		private static String _oracleType = "Oracle.ManagedDataAccess.Client.OracleConnection";

		#region Constructors
		public DatabaseOverrideInfo()
			: this(null)
		{ }
		/// <summary>
		/// A null connection leaves DataProvider at default(AnyDbType); otherwise only the provider
		/// is copied, not the connection string or the custom assembly settings.
		/// </summary>
		public DatabaseOverrideInfo(DatabaseConnection databaseConnection)
		{
			if (databaseConnection != null)
			{
				this._dataProvider = databaseConnection.DbType;
			}
		}
		#endregion

		#region Properties

		[Category("Override Settings"), Description("The database provider."), ReadOnly(true)]
		public AnyDbType DataProvider
		{
			get
			{
				return this._dataProvider;
			}

			set
			{
				// The equality guard keeps OnPropertyChanged from firing when the same value is
				// assigned again; the other setters follow the same rule.
				if (this._dataProvider != value)
				{
					this._dataProvider = value;
					OnPropertyChanged("DataProvider");
				}
			}
		}

		[Editor("IxbeLix.Authoring.Controls.CrossPlatform.PropertyGrid.ValueEditors.ConnectionStringValueEditor, IxbeLix.Authoring",
				typeof(object)),
		Category("Override Settings"), Description("The database connection string.")]
		public string ConnectionString
		{
			get
			{
				return this._connectionString;
			}

			set
			{
				if (this._connectionString != value)
				{
					this._connectionString = value;
					OnPropertyChanged("ConnectionString");
				}
			}
		}

		[Browsable(false),Description("Third party assemblies specified by the user.")]
		public string CustomAssemblyName
		{
			get
			{
				return this._customAssemblyName;
			}

			set
			{
				if (this._customAssemblyName != value)
				{
					this._customAssemblyName = value;
					OnPropertyChanged("CustomAssemblyName");
				}
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CustomAssemblyNameSpecified
		{
			// XmlSerializer writes the CustomAssemblyName element only when this returns true, so
			// null and empty names are both left out; the no-op setter gives the serializer a
			// writable pair.
			get { return !(this._customAssemblyName == null || this._customAssemblyName == String.Empty); }
			set {/* do nothing (required for XSD persistence) */}
		}

		[Browsable(false), Description("Third party provider class name specified by the user.")]
		public string CustomAssemblyProviderClassName
		{
			get
			{
				return this._customAssemblyProviderClassName;
			}

			set
			{
				if (this._customAssemblyProviderClassName != value)
				{
					this._customAssemblyProviderClassName = value;
					OnPropertyChanged("CustomAssemblyProviderClassName");
				}
			}
		}

		[XmlIgnore]
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool CustomAssemblyProviderClassNameSpecified
		{
			// Same pattern as CustomAssemblyNameSpecified: null or empty class names are not
			// serialized.
			get { return !(this._customAssemblyProviderClassName == null || this._customAssemblyProviderClassName == String.Empty); }
			set {/* do nothing (required for XSD persistence) */}
		}

		#endregion

		#region OverrideInfo Implementation

		/// <summary>
		/// Specifies the type of RuleRepositoryDef.  Meant to be used by subclass authors to indicate a specific known type.
		/// </summary>
		[Browsable(false), Description("EndPointType.")]
		public override EndPointType EndPointType
		{
			get { return EndPointType.DatabaseConnection; }
		}

		/// <summary>
		/// Applies current values to the supplied object.
		/// </summary>
		public override EndPointDef BuildEndPointDef(EndPointDef sourceEndPointDef)
		{
			#region Validate Arguments

			// Any other kind of endpoint gets null rather than an exception, so callers must check
			// the result.
			if (!(sourceEndPointDef is DatabaseConnection))
				return null;
			
			#endregion

			object oresult;
			IDbConnection idb = null;
			// Both Oracle provider values share the managed Oracle path; SqlClient and OleDb are
			// built directly, and every other value falls through to the custom assembly path.
			if (this.DataProvider == AnyDbType.OracleODPClient || this.DataProvider == AnyDbType.OracleClient)
			{
				oresult = GetOracleDatabaseConnection(this.ConnectionString);
				if (!(oresult is IDbConnection))
				{
					// The cast to Exception holds because each factory returns either a connection
					// or the exception it caught, so anything that is not an IDbConnection is that
					// exception.
					throw new RuleException("Error constructing oracle connection string", (Exception)oresult);
				}
			}
			else if (this.DataProvider == AnyDbType.SqlClient)
			{
				oresult = GetSqlServerDatabaseConnection(this.ConnectionString);
				if (!(oresult is IDbConnection))
				{
					throw new RuleException("Error constructing sql connection string", (Exception)oresult);
				}
			}
			else if (this.DataProvider == AnyDbType.OleDb)
			{
				oresult = GetOleDbConnection(this.ConnectionString);
				if (!(oresult is IDbConnection))
				{
					throw new RuleException("Error constructing oledb connection string", (Exception)oresult);
				}
			}
			else
			{
				oresult = GetOtherDatabaseConnection(this.ConnectionString);
				if (!(oresult is IDbConnection))
				{
					throw new RuleException("Error constructing connection string", (Exception)oresult);
				}
			}

			idb = (IDbConnection)oresult;
			// The new endpoint takes the source endpoint's Name and the freshly created
			// connection, and no other settings of the source.
			return new DatabaseConnection(sourceEndPointDef.Name, idb);
		}

		/// <summary>
		/// Checks only that a connection string is present, not the provider or the custom assembly
		/// settings; messages are appended to the caller's list, which must not be null.
		/// </summary>
		public override bool Validate(List<string> messages)
		{
			bool isValid = true;
			if (string.IsNullOrEmpty(this.ConnectionString))
			{
				messages.Add("Connection string cannot be empty.");
				isValid = false;
			}
			return isValid;
		}


		/// <summary>
		/// Static, so callers can build an Oracle connection without an override instance; a
		/// failure at any step (loading, name check, type lookup, constructor lookup, construction)
		/// is returned as the Exception rather than thrown.
		/// </summary>
		public static object GetOracleDatabaseConnection(string connectionString)
		{
			try
			{
				Assembly assembly = AssemblyLoaderUtility.LoadAssembly(_oracleProviderAssemblyName, null);
				if (assembly == null)
				{
					throw new RuleException(_oracleProviderAssemblyName + " assembly could not be loaded.");
				}
				// Rejects an assembly the loader resolved under a different name than the one
				// requested.
				if (assembly.GetName().Name != _oracleProviderAssemblyName)
				{
					throw new RuleException(_oracleProviderAssemblyName + " assembly with type " + _oracleProviderAssemblyName + " could not be loaded.");
				}

				Type type = assembly.GetType(_oracleType);
				if (type == null)
				{
					throw new RuleException(_oracleProviderAssemblyName + " assembly with type " + _oracleType + " could not be loaded.");
				}
				ConstructorInfo constructorInfo = type.GetConstructor(new Type[1] { typeof(string) });
				if (constructorInfo == null)
				{
					throw new RuleException(string.Format("Oracle Constructor was null for type {0}.", type));
				}


				// Invoke wraps a constructor failure in a TargetInvocationException, which is
				// returned like any other failure.
				return (IDbConnection)constructorInfo.Invoke(new object[] { connectionString });
			}
			catch (Exception x)
			{
				return x;
			}
		}

		public static object GetSqlServerDatabaseConnection(string connectionString)
		{
			try
			{
				// Constructing a SqlConnection parses the string, so a malformed connection string
				// comes back here as a returned exception rather than failing at open time.
				return new SqlConnection(connectionString);
			}
			catch (Exception x)
			{
				return x;
			}
		}

		public static object GetOleDbConnection(string connectionString)
		{
			try
			{
				return new OleDbConnection(connectionString);
			}
			catch (Exception x)
			{
				return x;
			}
		}

		/// <summary>
		/// An instance method, unlike the other factories, because it reads CustomAssemblyName and
		/// CustomAssemblyProviderClassName; the class name must be a full type name the assembly's
		/// GetType can resolve, and that type needs a public constructor taking one string.
		/// </summary>
		private object GetOtherDatabaseConnection(string connectionString)
		{
			try
			{
				Assembly assembly = AssemblyLoaderUtility.LoadAssembly(this.CustomAssemblyName, null);
				if (assembly == null)
				{
					throw new RuleException("Custom/Third party " + this.CustomAssemblyName +" assembly could not be loaded.");
				}
				if (assembly.GetName().Name != CustomAssemblyName)
				{
					throw new RuleException("Custom/Third party " + this.CustomAssemblyName + " assembly with type " + this.CustomAssemblyName + " could not be loaded.");
				}

				Type type = assembly.GetType(this.CustomAssemblyProviderClassName);
				if (type == null)
				{
					throw new RuleException("Custom/Third party " + this.CustomAssemblyName + " assembly with type " + this.CustomAssemblyProviderClassName + " could not be loaded.");
				}
				ConstructorInfo constructorInfo = type.GetConstructor(new Type[1] { typeof(string)});
				if (constructorInfo == null)
				{
					throw new RuleException(string.Format("Constructor was null for type {0}.", type));
				}

					
				return (IDbConnection)constructorInfo.Invoke(new object[] { connectionString });
			}
			catch (Exception x)
			{
				return x;
			}
		}
		#endregion
	}
}
