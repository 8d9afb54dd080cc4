/*
 * Models a value list read from table columns, where ValueColumnName and DisplayNameColumnName
 * name columns of SourceTable. It reports consuming that table for usage tracking and takes its
 * version-date requirement from it, so SourceTable must be set before
 * RequiresVersionDatesToResolve is read.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class TableValueListInfo : ValueListInfo, ITableValueListInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);

			infoUsageTable.AddUsage(this, InfoUsageType.Consumes, this.SourceTable);
		}

		ITableInfo ITableValueListInfo.SourceTable
		{
			get
			{
				return this.SourceTable;
			}
		}

		public string ValueColumnName { get; set; }
		public string DisplayNameColumnName { get; set; }
		public TableInfo SourceTable { get; set; }

		protected override string GetIconName()
		{
			return "QueryValueList";
		}

		public override bool RequiresVersionDatesToResolve
		{
			get { return this.SourceTable.RequiresVersionDatesToResolve; }
		}

		public override bool IsTableValueList
		{
			get
			{
				return true;
			}
		}
	}
}
