/*
 * A read-only wrapper over a list of anchored parent fields.
 */
using System.Collections.Generic;

namespace IxbeLix.Repository.Infos
{
	internal class ReadOnlyContainerInfoAnchoredParentFieldsCollection : ReadOnlyInfoCollection<IFieldInfo>, IContainerInfoAnchoredParentFieldsCollection
	{
		internal ReadOnlyContainerInfoAnchoredParentFieldsCollection(List<IFieldInfo> inner)
			: base(inner) { }
	}
}
