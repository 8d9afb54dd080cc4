/*
 * Read-only view over a list of SOAP input header mappings, exposed as
 * IExecuteWebServiceActionInfoSoapInputHeadersCollection; the writable collection's ReadOnly
 * property creates it.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyExecuteWebServiceActionInfoSoapInputHeadersCollection : ReadOnlyInfoCollection<IValueMappingInfo>, IExecuteWebServiceActionInfoSoapInputHeadersCollection
	{
		internal ReadOnlyExecuteWebServiceActionInfoSoapInputHeadersCollection(List<IValueMappingInfo> inner) : base(inner)
		{

		}
	}
}
