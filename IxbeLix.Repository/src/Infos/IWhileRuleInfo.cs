/*
 * A loop rule that holds its condition both as source text and as an eval info, plus its child
 * logic.
 */
using System.Collections.Generic;
using IxbeLix.Repository.EndPoints;
using System.Security.Cryptography;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IWhileRuleInfo : ILogicInfo
    {
      string SourceConditionExpression { get; }
      IEvalInfo ConditionEvalInfo { get; }
      IEnumerable<ILogicInfo> ChildLogic { get; }

    }
}
#pragma warning restore 1591
