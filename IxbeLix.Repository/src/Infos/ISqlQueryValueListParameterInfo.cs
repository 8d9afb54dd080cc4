/*
 * Pairs one query parameter info with a string value and a pass-through flag.
 */
using IxbeLix.Repository.EndPoints;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface ISqlQueryValueListParameterInfo : IInfo
    {
      IParameterInfo QueryParameter { get; }
      string ParameterValue { get; }
      bool IsPassThru { get; }

    }
}
#pragma warning restore 1591
