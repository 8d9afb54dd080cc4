/*
 * Read-only view over a list of result value mappings, exposed as
 * IExecuteWebServiceActionInfoResultMappingsCollection; the writable collection's ReadOnly
 * property creates it.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyExecuteWebServiceActionInfoResultMappingsCollection : ReadOnlyInfoCollection<IValueMappingInfo>, IExecuteWebServiceActionInfoResultMappingsCollection
	{
		internal ReadOnlyExecuteWebServiceActionInfoResultMappingsCollection(List<IValueMappingInfo> inner) : base(inner)
		{

		}
	}
}
