/*
 * Read-only view over a list of SOAP output header mappings, exposed as
 * IExecuteWebServiceActionInfoSoapOutputHeadersCollection; the writable collection's ReadOnly
 * property creates and caches it.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyExecuteWebServiceActionInfoSoapOutputHeadersCollection : ReadOnlyInfoCollection<IValueMappingInfo>, IExecuteWebServiceActionInfoSoapOutputHeadersCollection
	{
		internal ReadOnlyExecuteWebServiceActionInfoSoapOutputHeadersCollection(List<IValueMappingInfo> inner) : base(inner)
		{

		}
	}
}
