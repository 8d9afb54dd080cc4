/*
 * Describes the collection data type built for a table's rows. It reports itself as a table and
 * adds the source TableInfo it was built from to the usage table as a consumed dependency.
 */
using IxbeLix.Repository.Infos.Builders;
using IxbeLix.Repository.Infos.Loaders;

namespace IxbeLix.Repository.Infos
{
	internal class TableDataContainerInfo : CollectionInfo, ITableDataContainerInfo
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

		#region Properties
		public TableInfo SourceTableInfo { get; set; }

		public override bool IsTable
		{
			get { return true; }
		}
		#endregion
	}
}
