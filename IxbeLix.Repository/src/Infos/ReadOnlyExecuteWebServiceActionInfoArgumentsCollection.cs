/*
 * Read-only view over a list of argument value mappings, exposed as
 * IExecuteWebServiceActionInfoArgumentsCollection; the writable collection's ReadOnly property
 * creates it.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyExecuteWebServiceActionInfoArgumentsCollection : ReadOnlyInfoCollection<IValueMappingInfo>, IExecuteWebServiceActionInfoArgumentsCollection
	{
		internal ReadOnlyExecuteWebServiceActionInfoArgumentsCollection(List<IValueMappingInfo> inner) : base(inner)
		{

		}
	}
}
