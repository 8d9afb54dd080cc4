using IxbeLix.Repository.ExpressionEngine;
using IxbeLix.Repository.EndPoints;
using IxbeLix.Repository.Rules;
using IxbeLix.Repository.Vocabulary;
using IxbeLix.Repository.DecisionTables;
using IxbeLix.Repository.ScoreTables;

#pragma warning disable 1591  // Generated code

namespace IxbeLix.Repository.Infos
{
    internal partial interface IRetractNotificationActionInfo : IActionInfo
    {
      /// <summary>
      /// Typed as plain logic rather than a notification action, so any logic info may be
      /// referenced as the source.
      /// </summary>
      ILogicInfo SourceFireNotificationActionInfo { get; }
      IEvalInfo ElementReferenceToRetractEvalInfo { get; }

    }
}
#pragma warning restore 1591
