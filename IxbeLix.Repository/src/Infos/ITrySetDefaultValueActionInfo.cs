/*
 * Uses the same target and value eval pair as the set-value action, for an action that tries to
 * set a default value.
 */
using IxbeLix.Repository.EndPoints;
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ITrySetDefaultValueActionInfo : IActionInfo
    {
      IEvalInfo TargetEvalInfo { get; }
      IEvalInfo ValueEvalInfo { get; }

    }
}
#pragma warning restore 1591
