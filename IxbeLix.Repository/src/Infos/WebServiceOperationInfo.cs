/*
 * One named operation of a web service with its own certificate path, which the loader copies as
 * given; it records no usages.
 */
using IxbeLix.Common;
using IxbeLix.Common.Utilities;
using IxbeLix.Repository.Infos.Builders;

namespace IxbeLix.Repository.Infos
{
	internal class WebServiceOperationInfo : IInfo, Info, IWebServiceOperationInfo
	{
		protected virtual void Initialize ()
		{
		}

		public virtual void AppendInfoUsages(InfoUsageTable infoUsageTable)
		{
		}

		public int InfoId { get; set; }

		public string Name { get; set; }

		public string X509CertificatePath { get; set; }
	}
}
