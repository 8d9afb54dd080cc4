/*
 * Describes one version of a table whose rows are held inline in a DataTable. It has no
 * connection, so it adds no usages beyond the base ones, and it shows the "InlineTable" icon.
 */
using IxbeLix.Repository.Infos.Builders;
using System.Data;

namespace IxbeLix.Repository.Infos
{
	internal class InlineTableVersionInfo : DataVersionInfo, IInlineTableVersionInfo
	{
		protected override void Initialize()
		{
			base.Initialize();
		}

		public override void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
			base.AppendInfoUsages(infoUsageTable);
		}

		#region Properties
		public DataTable DataTable { get; set; }
		#endregion

		#region GetIconName
		protected override string GetIconName()
		{
			return "InlineTable";
		}
		#endregion
	}
}
