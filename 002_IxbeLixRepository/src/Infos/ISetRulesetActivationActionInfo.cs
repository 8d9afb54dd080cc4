using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetRulesetActivationActionInfo : IActionInfo
    {
      /// <summary>
      /// Value the target ruleset's active flag is set to; false deactivates it.
      /// </summary>
      bool SetIsActiveToValue { get; }
      string TargetRulesetName { get; }
      IRuleSetInfo TargetRulesetInfo { get; }
      /// <summary>
      /// Used only when SetActivationByInstance is set, to pick one ruleset instance instead of all
      /// of them.
      /// </summary>
      IEvalInfo TargetRuleSetInstanceEvalInfo { get; }
      bool SetActivationByInstance { get; }

    }
}
#pragma warning restore 1591
