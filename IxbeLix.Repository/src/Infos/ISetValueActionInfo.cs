/*
 * An action that pairs a target eval with a value eval, and has a flag marking rule value
 * assignments.
 */
using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;
using IxbeLix;
using IxbeLix.Repository.Vocabulary;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetValueActionInfo : IActionInfo
    {
      IEvalInfo TargetEvalInfo { get; }
      IEvalInfo ValueEvalInfo { get; }
      bool IsRuleValueAssignment { get; }

    }
}
#pragma warning restore 1591
