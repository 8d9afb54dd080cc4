/*
 * A single named REST operation input with its resolved data type; it records no usages, needs no
 * setup, and exposes its type to interface callers as IDataTypeInfo.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class RestOperationInputInfo : IInfo, Info, IRestOperationInputInfo
	{
		protected virtual void Initialize ()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public int InfoId { get; set; }

		IDataTypeInfo IRestOperationInputInfo.DataType
		{
			get { return this.DataType; }
		}

		public string Name { get; set; }

		public DataTypeInfo DataType { get; set; }
	}
}
