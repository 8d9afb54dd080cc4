/*
 * Sets a rule set's active state to a fixed value. It holds both a rule set info and an instance
 * eval, plus a flag for activation by instance.
 */
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetRulesetActivationActionInfo : IActionInfo
    {
      bool SetIsActiveToValue { get; }
      IRuleSetInfo TargetRulesetInfo { get; }
      IEvalInfo TargetRuleSetInstanceEvalInfo { get; }
      bool SetActivationByInstance { get; }

    }
}
#pragma warning restore 1591
