/*
 * A read-only wrapper over a list of a container's execution rings.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyContainerInfoContainerExecutionRingsCollection : ReadOnlyInfoCollection<IContainerExecutionRingInfo>, IContainerInfoContainerExecutionRingsCollection
	{
		internal ReadOnlyContainerInfoContainerExecutionRingsCollection(List<IContainerExecutionRingInfo> inner)
			: base(inner) { }
	}
}
