/*
 * Describes one version of a table whose rows live in a database table. The version holds a
 * connection and a source table name, and it adds the connection to the usage table as a consumed
 * dependency. It reports the table name as its data source name and "DatabaseTable" as its icon.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class DatabaseTableVersionInfo : DataVersionInfo, IDatabaseTableVersionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, Connection);
		}

		#region IDatabaseTableVersionInfo
		IDatabaseConnectionInfo IDatabaseTableVersionInfo.Connection
		{
			get { return Connection; }
		}
		#endregion

		#region Properties
		public string SourceTableName { get; set; }

		public DatabaseConnectionInfo Connection { get; set; }
		#endregion

		#region GetIconName
		protected override string GetIconName()
		{
			return "DatabaseTable";
		}
		#endregion

		#region DataSourceName
		public override string DataSourceName
		{
			get { return SourceTableName; }
		}
		#endregion
	}
}
