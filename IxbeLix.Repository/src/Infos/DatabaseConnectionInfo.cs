/*
 * Represents a configured database connection as a data info and builds it from its definition.
 * The nested loader adds a new info to the rule application's data infos and links it to the
 * source definition. It then copies the name, connection string, schema flag and connection type
 * name, and translates the repository's database type into the provider enum.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.EndPoints;

namespace IxbeLix.Repository.Infos
{
	internal class DatabaseConnectionInfo : DataInfo, IRequiresInfoProvider, IDatabaseConnectionInfo
	{
		protected override void Initialize ()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		public DatabaseConnectionProviderType ProviderType { get; set; }
		public string ConnectionString { get; set; }
		public bool SchemaIsActivated { get; set; }
		public string DbConnectionTypeName { get; set; }

		/// <summary>
		/// Picks the icon from the schema flag alone: true gives 'DatabaseSchema', false gives
		/// 'DatabaseConnection'.
		/// </summary>
		protected override string GetIconName()
		{
			if (this.SchemaIsActivated)
			{
				return "DatabaseSchema";
			}
			return "DatabaseConnection";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}

		internal class DatabaseConnectionDefLoader
		{
			public static void LoadDatabaseConnectionDef (InfoLoadEngine engine, DatabaseConnection dbDef)
			{
				var databaseConnection = engine.RuleAppInfo.DataInfos.AddNew<DatabaseConnectionInfo>();

				engine.CreateSourceDefInfo(dbDef, databaseConnection);

				databaseConnection.SchemaIsActivated = dbDef.SchemaIsActivated;
				databaseConnection.Name = dbDef.Name;
				databaseConnection.ConnectionString = dbDef.ConnectionString;
				databaseConnection.ProviderType = DecodeProviderType(dbDef.DbType);
				databaseConnection.DbConnectionTypeName = dbDef.DbConnectionTypeName;
			}

			/// <summary>
			/// Maps each known repository database type to the provider value of the same name, and
			/// any other value throws a BuildException. This runs after AddNew, so by then the info
			/// has already been added to the data infos.
			/// </summary>
			private static DatabaseConnectionProviderType DecodeProviderType(IxbeLix.Repository.Data.AnyDbType anyDbType)
			{
				switch (anyDbType)
				{
					case IxbeLix.Repository.Data.AnyDbType.SqlClient:
						return DatabaseConnectionProviderType.SqlClient;
					case IxbeLix.Repository.Data.AnyDbType.OleDb:
						return DatabaseConnectionProviderType.OleDb;
					case IxbeLix.Repository.Data.AnyDbType.OracleClient:
						return DatabaseConnectionProviderType.OracleClient;
					case IxbeLix.Repository.Data.AnyDbType.OracleODPClient:
						return DatabaseConnectionProviderType.OracleODPClient;
					case IxbeLix.Repository.Data.AnyDbType.Other:
						return DatabaseConnectionProviderType.Other;
					default:
						throw new BuildException(AuthoringErrorMessages.Factory.UnknownDatabaseProviderType(anyDbType.ToString()));
				}
			}
		}
	}
}
