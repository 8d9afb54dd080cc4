/*
 * Describes a SQL query run over a table defined in the rule app. It adds its source TableInfo to
 * the usage table as a consumed dependency. It needs version dates to resolve exactly when that
 * table does.
 */
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class TableSqlQueryInfo : SqlQueryInfo, ITableSqlQueryInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, SourceTableInfo);
		}

		#region ITableSqlQueryInfo
		ITableInfo ITableSqlQueryInfo.SourceTableInfo
		{
			get { return SourceTableInfo; }
		}
		#endregion

		#region Properties
		public TableInfo SourceTableInfo { get; set; }

		public override bool RequiresVersionDatesToResolve
		{
			get { return SourceTableInfo.RequiresVersionDatesToResolve; }
		}
		#endregion
	}
}
