/*
 * Holds one name/value header for a REST operation; it reports no usages and keeps no provider.
 */
namespace IxbeLix.Repository.Infos
{
	class RestOperationHeaderInfo : IInfo, IRestOperationHeaderInfo
	{
		protected virtual void Initialize() { }

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable) { }

		public int InfoId { get; set; }

		public string Name { get; set; }

		public string Value { get; set; }
	}
}
