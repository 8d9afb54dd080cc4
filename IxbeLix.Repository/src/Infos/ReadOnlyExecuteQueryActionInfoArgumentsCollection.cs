/*
 * Wraps a list of argument interfaces as the read-only argument collection that
 * ExecuteQueryActionInfo exposes through its interface.
 */
#pragma warning disable 1591

namespace IxbeLix.Repository.Infos {
	using System.Collections.Generic;
	using IxbeLix.Repository.Infos.Builders;
	using IxbeLix.Repository.Infos.Loaders;


	internal class ReadOnlyExecuteQueryActionInfoArgumentsCollection : ReadOnlyInfoCollection<IExecuteQueryArgumentInfo>
		, IExecuteQueryActionInfoArgumentsCollection
	{
		internal ReadOnlyExecuteQueryActionInfoArgumentsCollection(List<IExecuteQueryArgumentInfo> inner)
			: base(inner) {}
	}
}
