/*
 * A collection of IDataInfo items that can be enumerated and also looked up by name through the
 * string indexer.
 */
using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRuleApplicationInfoDataInfosCollection : IInfoCollection<IDataInfo>, IEnumerable<IDataInfo>
    {
      IDataInfo this[string name] { get; }

    }
}
#pragma warning restore 1591
