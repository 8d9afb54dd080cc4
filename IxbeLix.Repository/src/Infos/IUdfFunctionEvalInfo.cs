/*
 * A function eval that calls a Udf. It records the rule or calc field that gives its context, and
 * a collection of value refresh eval infos.
 */
using IxbeLix.Repository.EndPoints;
using IxbeLix;
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IUdfFunctionEvalInfo : IFunctionEvalInfo
    {
      IUdfInfo Udf { get; }
      ILogicInfo ContextRule { get; }
      IFieldInfo ContextCalcField { get; }
      IUdfFunctionEvalInfoValueRefreshEvalInfosCollection ValueRefreshEvalInfos { get; }
      bool ValueRefreshEvalInfos_HasMembers { get; }

    }
}
#pragma warning restore 1591
