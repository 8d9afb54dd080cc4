/*
 * Describes an action that retracts a check-constraints action. It links back to that source
 * action and holds eval infos for the element reference, the target field and that field's invalid
 * flag.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.DecisionTables;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRetractCheckConstraintsActionInfo : IActionInfo
    {
      ICheckConstraintsActionInfo SourceCheckConstraintsActionInfo { get; }
      IEvalInfo ElementReferenceToRetractEvalInfo { get; }
      IEvalInfo TargetFieldEvalInfo { get; }
      IEvalInfo TargetIsInvalidFieldEvalInfo { get; }

    }
}
#pragma warning restore 1591
