/*
 * Declares what a rule set exposes: flags for its role and origin (decision start, independent,
 * explicit, defaults, constraint or rule flow), plus parameters, variable-initialization evals,
 * transient child containers, child logic and categories.
 */
using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix;
using IxbeLix.Repository.Serialization;
using System.ServiceModel;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRuleSetInfo : ILogicInfo
    {
      bool IsDecisionStartRuleSet { get; }
      bool IsIndependent { get; }
      IRuleSetInfoParametersCollection Parameters { get; }
      bool Parameters_HasMembers { get; }
      IRuleSetInfoInitializeVariablesEvalsCollection InitializeVariablesEvals { get; }
      bool InitializeVariablesEvals_HasMembers { get; }
      string AuthoringElementPath { get; }
      bool IsFromConstraint { get; }
      bool IsFromRuleFlow { get; }
      IRuleSetInfoTransientChildContainersCollection TransientChildContainers { get; }
      bool TransientChildContainers_HasMembers { get; }
      /// <summary>
      /// Child logic and categories are plain enumerables, while the collections above use typed
      /// wrappers with _HasMembers flags.
      /// </summary>
      IEnumerable<ILogicInfo> ChildLogic { get; }
      bool IsExplicit { get; }
      bool IsForDefaultValues { get; }
      IEnumerable<ICategoryInfo> Categories { get; }

    }
}
#pragma warning restore 1591
