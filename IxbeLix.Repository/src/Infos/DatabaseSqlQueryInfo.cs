/*
 * Describes a SQL query sent through a database connection. It adds the connection to the usage
 * table as a consumed dependency and exposes it through the read-only interface. Version dates are
 * never needed to resolve it.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class DatabaseSqlQueryInfo : SqlQueryInfo, IDatabaseSqlQueryInfo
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

		#region IDatabaseSqlQueryInfo
		IDatabaseConnectionInfo IDatabaseSqlQueryInfo.Connection
		{
			get { return Connection; }
		}
		#endregion

		#region Properties
		public DatabaseConnectionInfo Connection { get; set; }

		public override bool RequiresVersionDatesToResolve
		{
			get { return false; }
		}
		#endregion
	}
}
