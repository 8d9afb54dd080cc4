/*
 * The eval-level counterpart of the set-value action: it has the same target and value eval pair
 * but is itself an IEvalInfo.
 */
using IxbeLix.Repository.EndPoints;
using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISetValueEvalInfo : IEvalInfo
    {
      IEvalInfo TargetEvalInfo { get; }
      IEvalInfo ValueEvalInfo { get; }

    }
}
#pragma warning restore 1591
