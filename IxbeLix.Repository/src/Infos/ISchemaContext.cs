using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
  /// <summary>
  /// A named info that resolves names. It returns version selection formulas for a build engine and
  /// enumerates resolvable name paths, using an InfoHashSet check list and an optional local-only
  /// scope.
  /// </summary>
  internal interface ISchemaContext : IInfo
  {
    string FullName { get; }
    string Name { get; }
    VersionSelectionFormulasInfo GetVersionSelectionFormulas(Builders.BuildEngine engine);

    IEnumerable<ResolvableNamePath> GetResolvableNames(InfoHashSet checkList, bool localOnly, string matchingName);
    IEnumerable<ResolvableNamePath> GetResolvableInstanceMethodContainers(InfoHashSet checkList, bool localOnly);
  }
}
#pragma warning restore 1591
