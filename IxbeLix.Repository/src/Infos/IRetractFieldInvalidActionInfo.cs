/*
 * Describes an action that retracts what a set-field-invalid action did. It points back to that
 * action and holds the same three eval infos as the check-constraints retraction.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.DecisionTables;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRetractFieldInvalidActionInfo : IActionInfo
    {
      ISetFieldInvalidActionInfo SourceMarkInvalidActionInfo { get; }
      IEvalInfo ElementReferenceToRetractEvalInfo { get; }
      IEvalInfo TargetFieldEvalInfo { get; }
      IEvalInfo TargetIsInvalidFieldEvalInfo { get; }

    }
}
#pragma warning restore 1591
