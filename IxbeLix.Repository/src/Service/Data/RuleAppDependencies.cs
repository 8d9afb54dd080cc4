/*
 * Builds and queries, for one rule application, a map from a definition's Guid to the Guids it
 * depends on. Create visits every definition: rule sets are keyed by their own Guid, while
 * vocabularies and data elements are keyed by their parent's Guid. Edges come from DefUsageNetwork
 * usages that pass IsDependency, plus the endpoint Guid stored on data elements. Queries scan the
 * map in reverse to find the keys whose sets contain a given Guid, and UpdateGuidReferences and
 * MergeWith change the map in place.
 */
namespace IxbeLix.Repository.Service.Data {
  using IxbeLix.Repository;
  using IxbeLix.Repository.EndPoints;
  using IxbeLix.Repository.Infos;
  using IxbeLix.Repository.RuleElements;
  using IxbeLix.Repository.Vocabulary;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Runtime.Serialization;

  [DataContract(Namespace = Service.Constants.Schema.XmlNamespace)]
  public sealed class RuleAppDependencies {

    /// <summary>
    /// Key is the dependent definition; the value is the set of Guids it depends on.
    /// </summary>
    [DataMember]
    private Dictionary<Guid, HashSet<Guid>> _deps;

    /// <summary>
    /// The listed usage kinds are excluded, and every other kind, including any enum value not
    /// named here, counts as a dependency.
    /// </summary>
    private static bool IsDependency(DefUsageType type) {
      switch (type) {
        case DefUsageType.Citation:
        case DefUsageType.PostAction:
        case DefUsageType.PreAction:

        case DefUsageType.EntitySchemaSchema:
        case DefUsageType.EntitySchemaEntity:
        case DefUsageType.EntitySchemaVocabulary:
        case DefUsageType.EntitySchemaAttribute:

        case DefUsageType.RepositoryAnnotation:
        case DefUsageType.TestScenarioEntityDataSchemaErrorPatch:

        case DefUsageType.DependencyOrphanedByDeletionOfDependentArtifact:
          return false;
      }
      return true;
    }

    private RuleAppDependencies() {
      _deps = new Dictionary<Guid, HashSet<Guid>>();
    }

    internal static RuleAppDependencies Create(RuleApplicationDef ruleapp,
                                             DefUsageNetwork network) {
      if (ruleapp == null) {
        throw new ArgumentNullException("ruleapp");
      }
      if (network == null) {
        throw new ArgumentNullException("network");
      }
      if (ruleapp.Name.Contains(".")) {
        throw new RepositoryServiceException(
          "Ruleapp names containing the period character ('.') are not compatible with the dependency generator.");
      }

      var deps = new RuleAppDependencies();

      Action<RuleRepositoryDefBase> visitor = (def) => {
        if (def is RuleSetDef) {
          var currentDeps = new HashSet<Guid>();
          // Dictionary.Add throws if this rule set's Guid is already a key.
          deps._deps.Add(def.Guid, currentDeps);
          foreach (var defUsage in
            network.GetDefUsages(def.Guid, true)
                   .Where((usage) => IsDependency(usage.UsageType))) {
            currentDeps.Add(defUsage.Element);
          }
        }
        else if (def is VocabularyDef) {
          var currentDeps = new HashSet<Guid>();
          // Vocabularies share their parent's entry, so siblings add into one set and the HashSet
          // absorbs repeats when the same parent usages are queried again.
          if (deps._deps.ContainsKey(def.Parent.Guid)) {
            currentDeps = deps._deps[def.Parent.Guid];
          }
          else {
            deps._deps.Add(def.Parent.Guid, currentDeps);
          }
          foreach (var defUsage in
            network.GetDefUsages(def.Parent.Guid, true)
                   .Where((usage) => IsDependency(usage.UsageType))) {
            currentDeps.Add(defUsage.Element);
          }
        }
        else if (def is DataElementDef) {
          var currentDeps = new HashSet<Guid>();
          if (deps._deps.ContainsKey(def.Parent.Guid)) {
            currentDeps = deps._deps[def.Parent.Guid];
          }
          else {
            deps._deps.Add(def.Parent.Guid, currentDeps);
          }
          // Data elements add no usages, only the endpoint Guid read from the reserved attribute
          // group; a malformed value makes the Guid constructor throw.
          if (def.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionEndpointGuid"] != null) {
            var endpointGuid = new Guid(def.Attributes[RuleRepositoryDefBase.ReservedIxbeLixAttributeGroupKey]["SchemaSyncRestrictionEndpointGuid"]);
            currentDeps.Add(endpointGuid);
          }
        }
      };
      ruleapp.VisitDefs(visitor);

      return deps;
    }

    /// <summary>
    /// Moves the entry keyed by oldGuid to newGuid, then swaps oldGuid for newGuid in every set.
    /// For example, {A:{B}} with B renamed to C becomes {A:{C}}. Add throws if newGuid is already a
    /// key.
    /// </summary>
    internal void UpdateGuidReferences(Guid oldGuid, Guid newGuid) {
      if (_deps.ContainsKey(oldGuid)) {
        var thisDefsDeps = _deps[oldGuid];
        _deps.Remove(oldGuid);
        _deps.Add(newGuid, thisDefsDeps);
      }

      foreach (var key in _deps.Keys) {
        var otherDefsDepsOnThisDef = _deps[key];
        if (otherDefsDepsOnThisDef.Contains(oldGuid)) {
          otherDefsDepsOnThisDef.Remove(oldGuid);
          otherDefsDepsOnThisDef.Add(newGuid);
        }
      }
    }

    /// <summary>
    /// True when any definition's set contains guid; scans every entry.
    /// </summary>
    public bool OtherDefsAreDependentUpon(Guid guid) {
      foreach (var fromDef in _deps.Keys) {
        if (_deps[fromDef].Contains(guid)) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Lazily yields the keys, meaning the dependents, whose sets contain guid.
    /// </summary>
    public IEnumerable<Guid> GetDefsDependentUpon(Guid guid) {
      foreach (var fromDef in _deps.Keys) {
        if (_deps[fromDef].Contains(guid)) {
          yield return fromDef;
        }
      }
    }

    /// <summary>
    /// Unions sets for keys present in both maps. For keys found only in deps, the same HashSet
    /// instance is stored rather than a copy, so later changes through either object show in both.
    /// </summary>
    internal void MergeWith(RuleAppDependencies deps) {
      foreach (Guid guid in deps._deps.Keys) {
        if (_deps.ContainsKey(guid)) {
          var defs = _deps[guid];
          foreach (Guid guid2 in deps._deps[guid]) {
            if (!defs.Contains(guid2)) {
              defs.Add(guid2);
            }
          }
        }
        else {
          _deps.Add(guid, deps._deps[guid]);
        }
      }
    }
  }
}
